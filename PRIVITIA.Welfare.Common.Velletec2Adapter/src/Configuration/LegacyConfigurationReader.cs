/*
 * Serves the asynchronous Velletec reader interface from a synchronous legacy
 * IConfigurationReader2 and returns completed tasks throughout. Typed values are deserialized by a
 * ConfigurationSerializer2 built over the wrapped reader and the stored domain id. The Try forms
 * first test the root key with TryGetItem and return a false flag instead of throwing. Collection
 * reads are typed reads of List<T> that swap a null result for an empty sequence. Items are
 * wrapped as LegacyConfigurationItem, lazily during enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velletec.MetaService.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    public class LegacyConfigurationReader : IConfigurationReader
    {
        private readonly global::PRIVITIA.Welfare.Common.Configuration.IConfigurationReader2 _reader;
        private readonly string _domainId;

        public LegacyConfigurationReader(global::PRIVITIA.Welfare.Common.Configuration.IConfigurationReader2 reader, string domainId)
        {
            _reader = reader ?? throw new ArgumentNullException(nameof(reader));
            _domainId = domainId;
        }

        public Task<bool> ContainsKeyAsync(string key) => Task.FromResult(_reader.ContainsKey(key));

        public Task<T> GetAsync<T>(string rootKey = null)
        {
            // Only null falls back to the type name, so GetAsync<MailSettings>() reads the root
            // key "MailSettings"; an empty string is passed on unchanged.
            rootKey = rootKey ?? typeof(T).Name;
            // The serializer is built with the global legacy ConfigurationManager.Instance, not
            // with the manager that produced this reader.
            return Task.FromResult(new global::PRIVITIA.Welfare.Common.Configuration.ConfigurationSerializer2(global::PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.Instance, _domainId, _reader).Deserialize<T>(rootKey));
        }

        public Task<(bool finded, T value)> TryGetAsync<T>(string rootKey = null)
        {
            // Here null and empty both fall back to the type name.
            rootKey = string.IsNullOrEmpty(rootKey) ? typeof(T).Name : rootKey;
            if (_reader.TryGetItem(rootKey, out var _) == false)
            {
                return Task.FromResult((false, default(T)));
            }

            // Any exception while deserializing an existing key is caught and reported as (false,
            // default), so a malformed value looks like a missing one.
            try
            {
                var value = GetAsync<T>(rootKey).ConfigureAwait(false).GetAwaiter().GetResult();
                return Task.FromResult((true, value));
            }
            catch
            {
                return Task.FromResult((false, default(T)));
            }
        }

        public Task<IEnumerable<T>> GetCollectionAsync<T>(string rootKey = null)
        {
            // The element type's name is chosen before calling GetAsync, so
            // GetCollectionAsync<Address>() reads "Address" rather than the name of List<Address>.
            var list = GetAsync<List<T>>(rootKey ?? typeof(T).Name).ConfigureAwait(false).GetAwaiter().GetResult();
            return Task.FromResult(list ?? Enumerable.Empty<T>());
        }

        public Task<(bool finded, IEnumerable<T> value)> TryGetCollectionAsync<T>(string rootKey = null)
        {
            var (finded, value) = TryGetAsync<List<T>>(string.IsNullOrEmpty(rootKey) ? typeof(T).Name : rootKey).ConfigureAwait(false).GetAwaiter().GetResult();
            if (finded == false)
            {
                // An absent key gives an empty sequence with the false flag, unlike
                // TryGetItemsAsync, which returns null.
                return Task.FromResult((false, Enumerable.Empty<T>()));
            }

            return Task.FromResult((true, value ?? Enumerable.Empty<T>()));
        }

        public Task<IConfigurationItem> GetItemAsync(string key)
        {
            // Unlike TryGetItemAsync, a missing key here throws ArgumentException.
            if (_reader.TryGetItem(key, out var item) == false)
            {
                throw new ArgumentException($"The key '{key}' not found.");
            }

            return Task.FromResult((IConfigurationItem) new LegacyConfigurationItem(item));
        }

        public Task<IEnumerable<IConfigurationItem>> GetItemsAsync(string key, int depth, bool includeSelf)
        {
            if (depth != 1 || includeSelf)
            {
                throw new NotImplementedException();
            }

            return GetItemsAsync(key);
        }

        public Task<(bool finded, IConfigurationItem value)> TryGetItemAsync(string key)
        {
            IConfigurationItem item = null;
            if (_reader.TryGetItem(key, out var configurationItem))
            {
                item = new LegacyConfigurationItem(configurationItem);
            }
            return Task.FromResult((item != null, item));
        }

        public Task<(bool finded, IEnumerable<IConfigurationItem> value)> TryGetItemsAsync(string key, int depth, bool includeSelf)
        {
            if (depth != 1 || includeSelf)
            {
                throw new NotImplementedException();
            }

            return TryGetItemsAsync(key);
        }

        public Task<IEnumerable<IConfigurationItem>> GetItemsAsync(string key)
        {
            // A missing key gives an empty sequence rather than an error.
            return Task.FromResult(!_reader.TryGetItems(key, out var items)
                                ? Enumerable.Empty<IConfigurationItem>()
                                : items.Select(i => (IConfigurationItem) new LegacyConfigurationItem(i)));
        }

        public Task<(bool finded, IEnumerable<IConfigurationItem> value)> TryGetItemsAsync(string key)
        {
            if (_reader.TryGetItem(key, out var item) == false)
            {
                return Task.FromResult((false, (IEnumerable<IConfigurationItem>) null));
            }

            return Task.FromResult((true, item.Items.Select(i => (IConfigurationItem) new LegacyConfigurationItem(i))));
        }
    }
}
