/*
 * View model for the chat list. LoadItemsCommand fetches items from an IDataStore and refills
 * Items, and the Filters picker lists every ChatFilter value. Choosing FilterItem sets the filter
 * on the data store, so the next load uses it. UpdateText rebuilds the filter titles while keeping
 * the same position selected.
 */
using SelroTia.Enum;
using SelroTia.Models;
using SelroTia.Services;
using SelroTia.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelroTia.ViewModels
{
    public class ChatListViewModel : BaseViewModel
    {
        public IDataStore<ChatListItem> DataStore;
        private bool isRefreshing = false;
        private string m_title = string.Empty;
        private PickerModel m_filterItem;

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { SetProperty(ref isRefreshing, value); }
        }

        public ObservableCollection<PickerModel> Filters { get; }
        public PickerModel FilterItem
        {
            get { return m_filterItem; }
            set 
            {
                // The store's filter is set on every assignment, even when SetProperty reports no
                // change, and a null item maps to filter value 0.
                SetProperty(ref m_filterItem, value);
                (DataStore as ItemDataStore).Filter = (ChatFilter)( m_filterItem?.Id ?? 0);
            }
        }
        public string Title
        {
            get { return m_title; }
            set { SetProperty(ref m_title, value); }
        }
        public ObservableCollection<ChatListItem> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        public ChatListViewModel()
        {
            // A registered DependencyService implementation takes precedence, with ItemDataStore
            // as the fallback.
            DataStore = DependencyService.Get<IDataStore<ChatListItem>>() ?? new ItemDataStore();
            Items = new ObservableCollection<ChatListItem>();
            LoadItemsCommand = new Command(ExecuteLoadItemsCommand);
            Filters = new ObservableCollection<PickerModel>();
        }

        async void ExecuteLoadItemsCommand(object param)
        {
            // Skips a load while one is already running, so repeated pulls cannot overlap.
            if (IsRefreshing) return;

            // A null parameter means refresh; any other parameter must be a bool.
            var isRefresh = param == null || (bool)param;

            IsRefreshing = true;
            try
            {
                var items = await DataStore.GetItemsAsync(isRefresh);
                // Items are cleared only after the fetch returns, so a failed fetch leaves the
                // previous list on screen.
                Items.Clear();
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
                // Reset in finally, so a failure still re-enables loading and stops the refresh
                // indicator.
                IsRefreshing = false;
            }
        }

        public async Task<bool> Remove(ChatListItem item)
        {
            // Removes the item only from the displayed collection, not from the data store.
            Items.Remove(item);
            return await Task.FromResult(true);
        }

        public void UpdateText()
        {
            // The rebuilt list holds new PickerModel objects, so the selection is carried over by
            // index. If the third filter was chosen, lastIndex is 2 and Filters[2] is selected
            // again.
            var lastIndex = FilterItem == null ? 0 : Filters.IndexOf(FilterItem);
            Filters.Clear();
            foreach (ChatFilter chatFilter in System.Enum.GetValues(typeof(ChatFilter)))
            {
                Filters.Add(new PickerModel() { Id = (int)chatFilter, Title = chatFilter.Name() });
            }
            FilterItem = Filters[lastIndex];
        }
    }
}
