/*
 * Caches one value of type T per key prefix, meaning the text before the first dot. A missing
 * prefix is loaded once through the caller's delegate and then served from a dictionary. A lock on
 * that dictionary serializes every read, load and clear.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Configuration
{
    internal class ConfigurationCacheSimple<T> : IConfigurationCache<T>
    {
        private readonly Dictionary<string, T> _cache;

        public ConfigurationCacheSimple()
        {
            // Keys match case-insensitively, so "Mail.Host" and "mail.Port" share the single entry
            // "Mail".
            _cache = new Dictionary<string, T>(StringComparer.InvariantCultureIgnoreCase);
        }

        public T Get(string key, ConfigurationCacheReadPrefix<T> readPrefix)
        {
            var prefixKey = GetPrefixKey(key);

            T cacheEntry;
            lock (_cache)
            {
                if (!_cache.TryGetValue(prefixKey, out cacheEntry))
                {
                    // The loader runs while the lock is held, so other callers wait for it; if it
                    // throws, nothing is stored and the exception reaches the caller.
                    cacheEntry = readPrefix(prefixKey);
                    _cache[prefixKey] = cacheEntry;
                }
            }
            return cacheEntry;
        }

        public void Clear(string keyFilter = null)
        {
            lock (_cache)
            {
                if (string.IsNullOrEmpty(keyFilter))
                {
                    _cache.Clear();
                    return;
                }

                string prefixKey = GetPrefixKey(keyFilter);
                // Only the prefix counts: Clear("Mail.Host") drops the whole "Mail" entry.
                _cache.Remove(prefixKey);
            }
        }

        public IEnumerable<string> Keys
        {
            get
            {
                lock (_cache)
                {
                    // Returns a copy, which callers can enumerate while other threads change the
                    // cache.
                    return new List<string>(_cache.Keys);
                }
            }
        }

        private static string GetPrefixKey(string key)
        {
            // "A.B.C" gives "A"; a key with no dot is its own prefix.
            int index = key.IndexOf('.');
            if (index != -1)
            {
                return key.Substring(0, index);
            }
            return key;
        }
    }
}
