/*
 * Asynchronous store of items keyed by uint id; add, update and delete return success as bool, and
 * GetItemsAsync takes a forceRefresh flag defaulting to false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelroTia.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(uint id);
        Task<T> GetItemAsync(uint id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
