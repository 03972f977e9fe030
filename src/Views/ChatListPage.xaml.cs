/*
 * Shows the chat list: selecting a row fetches that chat and opens it, and the favorite icon
 * toggles a favorite on the server. The list reloads when the filter changes. m_isLoad blocks a
 * second open until a fetch fails or OnAppearing runs again. m_isShowDisplay holds off
 * filter-driven reloads until OnUpdateData has run once.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SelroTia.Http.Response;
using SelroTia.Models;
using SelroTia.Managers;
using SelroTia.Utils;
using SelroTia.ViewModels;

namespace SelroTia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatListPage : ContentPage, IDataManager
    {
        ChatListViewModel m_viewModel;

        /// <summary>
        /// Set by OnUpdateData. Until then, a filter change only stores the filter and does not
        /// load.
        /// </summary>
        bool m_isShowDisplay;
        /// <summary>
        /// Stays true after a successful push, so taps are ignored until this page reappears.
        /// </summary>
        bool m_isLoad;

        public ChatListPage()
        {
            InitializeComponent();

            BindingContext = m_viewModel = new ChatListViewModel();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as ChatListItem;
            // Also returns when CommonUtil.IsPage<ChatPage>() is true.
            if (m_isLoad || item == null || CommonUtil.IsPage<ChatPage>())
            {
                return;
            }
            m_isLoad = true;
            var result = await DataManager.Inst.DoChatGet(item.Id);

            if (result != null)
            {
                var newpage = new ChatPage(result.dataList);
                newpage.Title = item.Title;
                await Navigation.PushAsync(newpage);
            }
            else
            {
                // A failed fetch clears the guard so the user can retry right away.
                m_isLoad = false;
            }

            // Clearing the selection lets the same row be selected again later.
            ItemsListView.SelectedItem = null;
        }

        async void Favorite_Clicked(object sender, EventArgs e)
        {
            var tapped = e as TappedEventArgs;
            var item = tapped.Parameter as ChatListItem;
            // The flag is flipped before the server call so the icon changes at once. A failed
            // call flips it back.
            item.SiwtchFavorite();

            var result = await DataManager.Inst.DoFavoriteChange(item.Id, item.Favorite);
            if (!result)
            {
                item.SiwtchFavorite();
            }
            // お気に入り一覧の場合でお気に入りを外した場合は削除
            if (FilterPicker.SelectedIndex == (int)Enum.ChatFilter.Favorite && !item.IsFavorite)
            {
                await m_viewModel.Remove(item);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Releases the guard set in OnItemSelected, for example after returning from the
            // ChatPage.
            m_isLoad = false;
        }

        void FillterPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;

            m_viewModel.FilterItem = picker.SelectedItem as PickerModel;

            if (m_isShowDisplay)
            {
                m_viewModel.LoadItemsCommand.Execute(false);
            }
        }

        #region IDataManager 実装
        public void OnUpdateStart()
        {
        }

        public void OnUpdateData()
        {
            m_isShowDisplay = true;

            m_viewModel.LoadItemsCommand.Execute(false);
        }

        public void OnUpdateUI()
        {
            // Texts are re-read through TextExt here, so the page follows the current language
            // setting.
            Title = TextExt.Get(Text.Chat);
            Refine.Text = TextExt.Get(Text.Refine);

            m_viewModel.UpdateText();
        }
        #endregion
    }
}
