/*
 * Supplies the shop's coin packs by asking DataManager for the purchase list on every read. Writes
 * are not supported and return false. A single item is found by fetching the whole list and
 * matching its id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelroTia.Managers;
using SelroTia.Models;

namespace SelroTia.Services
{
    public class ShopDataStore : IDataStore<ShopItem>
    {
        public Task<bool> AddItemAsync(ShopItem item)
        {
            return Task.FromResult(false);
        }

        public Task<bool> UpdateItemAsync(ShopItem item)
        {
            return Task.FromResult(false);
        }

        public Task<bool> DeleteItemAsync(uint id)
        {
            return Task.FromResult(false);
        }

        public async Task<ShopItem> GetItemAsync(uint id)
        {
            return (await GetItemsAsync()).FirstOrDefault(item => item.Id == id);
        }

        /// <summary>
        /// forceRefresh is unused because each call fetches anew; a null response gives an empty
        /// list.
        /// </summary>
        public async Task<IEnumerable<ShopItem>> GetItemsAsync(bool forceRefresh = false)
        {
            var response = await DataManager.Inst.DoPurchaseList();
            return response?.shopDataList ?? new ShopItem[0];
        }
    }
}
