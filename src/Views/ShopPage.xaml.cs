/*
 * Runs the coin shop page, where a user buys coins through the platform store and can open the
 * legal notice pages. Selecting an item first asks the server to open a purchase record, and its
 * id is kept in m_userShopID. The store purchase then runs through the billing plugin, which calls
 * back VerifyPurchase on this page to save the receipt under that same id. If the store purchase
 * succeeds, the record is completed on the server; any exception cancels it instead.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SelroTia.Data;
using SelroTia.Http.Response;
using SelroTia.Managers;
using SelroTia.Models;
using SelroTia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroTia.Utils;
using SelroTia.Http.Request;
using Plugin.InAppBilling;
using Newtonsoft.Json;
using System.Text;
using Plugin.InAppBilling.Abstractions;

namespace SelroTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShopPage : ContentPage, IInAppBillingVerifyPurchase
    {

        ShopViewModel          m_viewModel;
        /// <summary>
        /// Set from the server's pre-purchase response. VerifyPurchase and the complete and cancel
        /// calls all read it, so it links the server record to the store receipt.
        /// </summary>
        private uint           m_userShopID;

        public ShopPage()
        {
            InitializeComponent();

            BindingContext = m_viewModel = new ShopViewModel();
            Title          = TextExt.Get(Text.Shop);
            SettlementLabel.Text = TextExt.Get(Text.Settlement);
            CommercialLabel.Text = TextExt.Get(Text.Commercial);
        }

        async void OnItemSelected( object sender, SelectedItemChangedEventArgs args )
        {
            var item = args.SelectedItem as ShopItem;
            if (item == null)
            {
                return;
            }

            // Clearing the selection raises this handler again with a null item, which returns
            // early at the null check. Disabling the list stops a second purchase from starting
            // while one is still running.
            ItemsListView.SelectedItem = null;           // 更新された項目の選択を解除
            ItemsListView.IsEnabled = false;

            // A null response skips the purchase entirely, and the list is simply enabled again.
            var purchase_response = await DataManager.Inst.DoPurchaseCoinPre(item.Id);
            if (purchase_response != null)
            {
                m_userShopID = purchase_response.id;


                try
                {
                    await Purchase(item);
                    // Completion runs only after Purchase returns without throwing, which means
                    // the store reported the Purchased state.
                    await DataManager.Inst.DoPurchaseCoin(m_userShopID);
                    await DisplayAlert(TextExt.Get(Text.Confirm), TextExt.Get(Text.PurchaseComplete), TextExt.Get(Text.OK));
                }
                catch (Exception e)
                {
                    await DataManager.Inst.DoPurchaseCoinCancel(m_userShopID);
                    // Purchase wraps its errors, so the message shown here starts with the
                    // PurchaseFail text.
                    await DisplayAlert(TextExt.Get(Text.Confirm), e.Message, TextExt.Get(Text.OK));
                }
            }

            ItemsListView.IsEnabled = true;
        }

        private async Task Purchase(ShopItem item)
        {
            if(!CrossInAppBilling.IsSupported)
            {
                throw new Exception(TextExt.Get(Text.PurchaseFail));
            }

            IInAppBilling billing = CrossInAppBilling.Current;

            // Store purchases left in the Purchased state are finished before a new purchase
            // begins.
            var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
            if(purchases != null)
            {
                // 購入済みの消費済みアイテムを処理（確定する）
                var items = purchases.ToArray();
                foreach(var purchase in items)
                {
                    if(purchase.State == PurchaseState.Purchased)
                    {
                        // 前回内容確定できなかったときのため、このタイミングで確定
                        await billing.FinishTransaction(purchase);
                    }
                }
                items = null;
            }

            try
            {
                var connected = await billing.ConnectAsync(ItemType.InAppPurchase);

                if(connected)
                {
                    // On Android every owned purchase is consumed so that the same consumable
                    // product can be bought again.
                    if(CommonUtil.IsAndroid)
                    {
                        // android全消費
                        var getHistory = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                        foreach(var historyItem in getHistory.ToList())
                        {
                            await billing.ConsumePurchaseAsync(historyItem.ProductId, historyItem.PurchaseToken);
                        }
                    }
                    // The payload is the user id as UTF-8 bytes in Base64, so id 42 becomes
                    // "NDI=". Passing this page makes the plugin call its VerifyPurchase.
                    var receipt = await billing.PurchaseAsync(item.PurchaseID, ItemType.InAppPurchase, Convert.ToBase64String( Encoding.UTF8.GetBytes(DataManager.Inst.UserData.id.ToString()) ), this);
                    if(receipt == null || receipt.State != PurchaseState.Purchased)
                    {
                        throw new Exception(TextExt.Get(Text.PurchaseFail));
                    }
                }
                else
                {
                    throw new Exception(TextExt.Get(Text.PurchaseFail));
                }
            }
            catch(Exception e)
            {
                // An error that already carries the PurchaseFail text is rethrown unchanged. Any
                // other error gets that text plus a newline in front of its own message.
                if(e.Message == TextExt.Get(Text.PurchaseFail))
                {
                    throw e;
                }
                throw new Exception($"{TextExt.Get(Text.PurchaseFail)}\n{e.Message}");
            }
            finally
            {
                // Disconnects whether the purchase succeeded or threw.
                await billing.DisconnectAsync();
            }
            Plugin.InAppBilling.CrossInAppBilling.Dispose();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Items load only while the list is empty, so later appearances keep the list that is
            // already loaded.
            if( m_viewModel.Items.Count == 0 )
            {
                m_viewModel.LoadItemsCommand.Execute(null);
            }
            foreach (View view in BtnArea.Children)
            {
                // Each button gets half the page width minus the spacing and the left margin, so
                // width 400, spacing 10 and margin 10 give 180.
                view.WidthRequest = Width / 2 - BtnArea.Spacing - BtnArea.Margin.Left;
            }

            // The height is captured on appearance. If the list later grows from 500 to 560, its
            // bottom margin becomes 60. If it shrinks below 500, the margin resets to 0, and an
            // equal height changes nothing.
            var listHeight = ItemsListView.Height;
            ItemsListView.SizeChanged += delegate {
                if(listHeight < ItemsListView.Height)
                {
                    var add = ItemsListView.Height - listHeight;
                    ItemsListView.Margin = new Thickness(0, 0, 0, add);
                }
                else if(ItemsListView.Height < listHeight)
                {
                    ItemsListView.Margin = new Thickness(0);
                }
            };
        }

        async void OnTappedFundSettlementLaw(object sender, System.EventArgs e)
        {
            await CreateTextPage(( sender as Button ).Text, OtherGetDataType.FundSettlementLaw);
        }
        
        async void OnTappedSpecifiedCommericalTransactionLaw(object sender, System.EventArgs e)
        {
            await CreateTextPage(( sender as Button ).Text, OtherGetDataType.SpecifiedCommericalTransactionLaw);
        }

        /// <summary>
        /// Returns false when a TextPage is already showing or the server returns no data.
        /// Otherwise it pushes the page and returns true.
        /// </summary>
        async Task<bool> CreateTextPage( string title, OtherGetDataType type )
        {
            if( CommonUtil.IsPage<TextPage>() )
            {
                return  await Task.FromResult(false);
            }

            OtherGetDataResponse response = await DataManager.Inst.DoOtherGetData(type);
            if(response==null)
            {
                return await Task.FromResult(false);
            }

            await Navigation.PushAsync(new TextPage(title, response.text));

            return await Task.FromResult(true);
        }

        /// <summary>
        /// The billing plugin calls this during PurchaseAsync. It saves the signed data and
        /// signature under the current shop record id and accepts the purchase by returning true.
        /// </summary>
        public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            DataManager.Inst.SaveReceipt( new ReceiptData{ id = m_userShopID, SignedData=signedData, Signature=signature} );
            
            return Task.FromResult(true);
        }
    }
}
