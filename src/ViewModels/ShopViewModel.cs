/*
 * View model for the shop list. LoadItemsCommand fetches ShopItem entries from an IDataStore into
 * Items, and a busy flag stops loads from overlapping. Filters lists every ChatFilter value for a
 * picker that is selected by index. Filter is a write-only property that passes a ChatFilter to
 * the data store, cast as ItemDataStore.
 */
using SelroTia.Enum;
using SelroTia.Models;
using SelroTia.Views;
using Plugin.InAppBilling;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelroTia.ViewModels
{
    public class ShopViewModel : BaseViewModel
    {
        public Services.IDataStore<ShopItem> DataStore;
        private bool isBusy = false;
        private string title = string.Empty;
        private int m_selectedIndex;

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        public ObservableCollection<PickerModel> Filters { get; }
        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                if (value != m_selectedIndex)
                {
                    // SetProperty would also skip an equal value; the outer check only avoids the
                    // call.
                    SetProperty(ref m_selectedIndex, value);
                }
            }
        }
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
        public ObservableCollection<ShopItem> Items { get; set; }
        public Command LoadItemsCommand { get; set; }
        public ChatFilter Filter { set { (DataStore as Services.ItemDataStore).Filter = value; } }

        public ShopViewModel()
        {
            // A DependencyService registration takes precedence, with ShopDataStore as the
            // fallback.
            DataStore = DependencyService.Get<Services.IDataStore<ShopItem>>() ?? new Services.ShopDataStore();
            Items = new ObservableCollection<ShopItem>();
            LoadItemsCommand = new Command(async (isRefresh) => await ExecuteLoadItemsCommand(isRefresh));
            Filters = new ObservableCollection<PickerModel>();
            foreach (ChatFilter chatFilter in System.Enum.GetValues(typeof(ChatFilter)))
            {
                Filters.Add(new PickerModel() { Id = (int)chatFilter, Title = chatFilter.Name() });
            }
            // The field already defaults to 0, so this raises no PropertyChanged.
            SelectedIndex = 0;
        }

        async Task ExecuteLoadItemsCommand(object parameter)
        {
            var isRefresh = true;
            // Refresh defaults to true. Only a bool parameter can turn it off, and parameters of
            // other types are ignored.
            if (parameter is bool)
            {
                isRefresh = (bool)parameter;
            }
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Unlike the chat list, Items is emptied before the fetch, so a failed or empty
                // fetch leaves the list empty.
                Items.Clear();
                var items = await DataStore.GetItemsAsync(isRefresh);
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                // Cleared in finally, so an exception does not leave the view stuck as busy.
                IsBusy = false;
            }
        }

        public async Task<bool> Remove(ShopItem item)
        {
            // Removes the item only from the displayed collection; the data store is untouched.
            Items.Remove(item);

            return await Task.FromResult(true);
        }
    }
}
