/*
 * Reads one domain's configuration: single items or the items below a key, or a whole tree bound
 * to an object of type T (the root key defaults to the type's name). The Try forms report a
 * missing key as false instead of throwing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velletec.MetaService.Client.Abstractions
{
    public interface IConfigurationReader
    {
        Task<bool> ContainsKeyAsync(string key);

        Task<T> GetAsync<T>(string rootKey = null);

        Task<(bool finded, T value)> TryGetAsync<T>(string rootKey = null);

        Task<IEnumerable<T>> GetCollectionAsync<T>(string rootKey = null);

        Task<(bool finded, IEnumerable<T> value)> TryGetCollectionAsync<T>(string rootKey = null);

        Task<IConfigurationItem> GetItemAsync(string key);

        Task<(bool finded, IConfigurationItem value)> TryGetItemAsync(string key);

        /// <summary>
        /// The items up to depth levels below key; includeSelf adds the item of key itself.
        /// </summary>
        Task<IEnumerable<IConfigurationItem>> GetItemsAsync(string key, int depth, bool includeSelf);

        Task<(bool finded, IEnumerable<IConfigurationItem> value)> TryGetItemsAsync(string key, int depth, bool includeSelf);
    }
}
