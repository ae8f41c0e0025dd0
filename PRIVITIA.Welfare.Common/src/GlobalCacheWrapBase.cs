/*
 * Supplies cache key prefixing to cache wrappers. The prefix is the configured application key.
 * When that key is empty, the prefix is a random GUID created once per type load.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common
{
    public abstract class GlobalCacheWrapBase
    {
        /// <summary>
        /// Because the fallback is random, keys built without an application key differ after every
        /// restart.
        /// </summary>
        private static readonly string CacheKeyPrefixFallback = Guid.NewGuid().ToString();

        protected static readonly TimeSpan DefaultSlidingExpiration = new TimeSpan(0, 20, 0);

        private readonly string _cacheKeyPrefix;

        private string CacheKeyPrefix
        {
            get { return _cacheKeyPrefix ?? CacheKeyPrefixFallback; }
        }

        protected GlobalCacheWrapBase(IConfigurationManager configurationManager)
        {
            if (!string.IsNullOrEmpty(configurationManager.ApplicationKey))
            {
                _cacheKeyPrefix = configurationManager.ApplicationKey;
            }
        }

        protected string GetKeyWithPrefix(string key)
        {
            // With prefix "App" and key " user ", the result is "Appuser", because the key is
            // trimmed and joined with no separator.
            return string.Format("{0}{1}", CacheKeyPrefix, key.Trim());
        }
    }
}
