/*
 * Serves the chat list out of DataManager's cached list, filtered by the Filter property. Add,
 * update and delete are no-ops that report false. A single item is found by running the same
 * filtered read, so an item hidden by the filter is not found.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelroTia.Enum;
using SelroTia.Managers;
using SelroTia.Models;

namespace SelroTia.Services
{
    public class ItemDataStore : IDataStore<ChatListItem>
    {
        public ChatFilter Filter { get; set; }

        public Task<bool> AddItemAsync(ChatListItem item)
        {
            return Task.FromResult(false);
        }

        public Task<bool> UpdateItemAsync(ChatListItem item)
        {
            return Task.FromResult(false);
        }

        public Task<bool> DeleteItemAsync(uint id)
        {
            return Task.FromResult(false);
        }

        public async Task<ChatListItem> GetItemAsync(uint id)
        {
            return (await GetItemsAsync()).FirstOrDefault(item => item.Id == id);
        }

        /// <summary>
        /// Only a forced refresh logs in again to reload the list from the server; otherwise it
        /// reads whatever DataManager already holds, and a null list gives an empty result.
        /// </summary>
        public async Task<IEnumerable<ChatListItem>> GetItemsAsync(bool forceRefresh = false)
        {
            if (forceRefresh)
            {
                await DataManager.Inst.Login();
            }
            return (DataManager.Inst.ChatList ?? new ChatListItem[0]).Where(IsShown).ToList();
        }

        /// <summary>
        /// Unread, Read and Favorite narrow the list; any other filter value shows every item.
        /// </summary>
        bool IsShown(ChatListItem item)
        {
            switch (Filter)
            {
            case ChatFilter.Unread:
                return !item.IsRead;
            case ChatFilter.Read:
                return item.IsRead;
            case ChatFilter.Favorite:
                return item.IsFavorite;
            }
            return true;
        }
    }
}
