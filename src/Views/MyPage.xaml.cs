/*
 * Implements a settings page that shows the user's coins, ID and takeover code, and offers
 * purchase, takeover, push-notification, language, contact and server-environment actions. The
 * view model built in the constructor is both the binding source and m_viewModel. OnUpdateData
 * copies values from the DataManager.Inst singleton into it, and OnUpdateUI fills the localized
 * labels. Changing the language or the environment both end by awaiting DataManager.Inst.Login to
 * reload data. UpdateText is shared by three paths so the push button label keeps matching the
 * stored setting.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SelroTia.Managers;
using SelroTia.Models;
using SelroTia.Utils;
using SelroTia.ViewModels;

namespace SelroTia.Views
{
    /// <summary>
    /// マイページ
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyPage : ContentPage, IDataManager
    {
        /// <summary>
        /// ビューモデル
        /// </summary>
        MyViewModel m_viewModel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MyPage()
        {
            // Loads the XAML controls named below. The view model assigned next is the same object
            // later written through m_viewModel, so those writes reach the bound view.
            InitializeComponent();

            // ビューモデルの設定
            this.BindingContext = m_viewModel = new MyViewModel();
        }

        /// <summary>
        /// 言語設定が変更された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnLanguageChanged(object sender, System.EventArgs e)
        {
            // SelectedItem is null when nothing is picked, or not a PickerModel, so model is null
            // and the handler leaves the language unchanged.
            var picker = sender as Picker;
            var model = picker.SelectedItem as PickerModel;
            if (model == null)
            {
                return;
            }

            // 言語の更新
            DataManager.Inst.UpdateLanguage((Language)model.Id);

            // データの再読み込み
            await DataManager.Inst.Login();
        }

        /// <summary>
        /// 購入が押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnTappedBuy(object sender, System.EventArgs e)
        {
            // ストア画面が開かれていない場合のみ
            if (CommonUtil.IsPage<ShopPage>())
            {
                // Guards against pushing a second ShopPage when the button is tapped again while
                // one is already open.
                return;
            }

            // ストア画面へ
            await Navigation.PushAsync(new ShopPage());
        }

        /// <summary>
        /// プッシュ通知が押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTappedPushNotification(object sender, System.EventArgs e)
        {
            // プッシュ通知受け取りの切り替え
            DataManager.Inst.UpdatePushNotification();
            // Runs after the toggle so ReceiveText reflects the new setting before the
            // subscription is updated.
            UpdateText();

            // プッシュ通知購読の切り替え
            PushUtil.UpdateSubscription();
        }

        /// <summary>
        /// お問い合わせが押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTappedContact(object sender, System.EventArgs e)
        {
            // 外部リンクを開く
            Device.OpenUri(new System.Uri("https://www.story.example/contact/"));
        }

        /// <summary>
        /// テキストの更新
        /// </summary>
        void UpdateText()
        {
            // プッシュ通知
            receiveBtn.Text = DataManager.Inst.SettingData.ReceiveText;
        }

        /// <summary>
        /// 引き継ぎが押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnTappedInheriting(object sender, System.EventArgs e)
        {
            // 引き継ぎ画面が開かれていない場合のみ
            if (CommonUtil.IsPage<InheritingPage>())
            {
                // Same duplicate-page guard as the shop button, here for InheritingPage.
                return;
            }

            // 引き継ぎ画面へ
            await Navigation.PushAsync(new InheritingPage());
        }

        /// <summary>
        /// データが更新される時
        /// </summary>
        public void OnUpdateStart()
        {

        }

        /// <summary>
        /// データが更新された時
        /// </summary>
        public void OnUpdateData()
        {
            var dm = DataManager.Inst;

            // ビューに設定
            m_viewModel.Coin = dm.Coin;
            // With no UserData, the ID shows as 0 and the code as null instead of throwing.
            m_viewModel.UserID = dm.UserData?.id ?? 0;
            m_viewModel.Code = dm.UserData?.passwd;

            // ボタンの表示切り替え
            EnvironmentBtn.IsVisible = dm.IsAdmin;

            // Refreshes the push label after each data update.
            UpdateText();
        }

        /// <summary>
        /// UIが更新される時
        /// </summary>
        public void OnUpdateUI()
        {
            // タイトル名
            Title = Text.MyPage.Get();

            // ユーザーID
            UserIDLabel.Text = Text.UserID.Get();

            // コイン
            CoinLabel.Text = Text.Coin.Get();

            // 枚
            SheetLabel.Text = Text.Sheet.Get();

            // 購入
            PurchaseBtn.Text = Text.Purchase.Get();

            // プッシュ通知
            NotificationLabel.Text = Text.Notification.Get();

            // 言語選択
            LanguageChoiceLabel.Text = Text.LanguageChoice.Get();

            // 引き継ぎコード
            InheritingCodeLabel.Text = Text.InheritingCode.Get();

            // 引き継ぎを行う
            TakeOverBtn.Text = Text.TakeOver.Get();

            // お問い合わせ
            ContactBtn.Text = Text.Contact.Get();

            // Also sets the push label, since the loop above covers only static texts.
            UpdateText();
        }

        /// <summary>
        /// 環境が押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnTappedEnvironment(object sender, System.EventArgs e)
        {
            // サーバーのURLの切り替え
            if (WWWWrapper.BaseUrl == "https://api.story.example")
            {
                // Any BaseUrl other than the exact production string switches to production. The
                // toggle only goes to staging from production.
                WWWWrapper.BaseUrl = "https://stage.story.example/story_zero";
                // The button text names the environment now in use, not the one a tap would switch
                // to.
                EnvironmentBtn.Text = Text.DevelopEnvironment.Get();
            }
            else
            {
                WWWWrapper.BaseUrl = "https://api.story.example";
                EnvironmentBtn.Text = Text.ProductionEnvironment.Get();
            }

            // データの再読み込み
            await DataManager.Inst.Login();
        }
    }
}
