/*
 * Stores objects in the process-wide ASP.NET runtime cache, wrapping each in a ValueWithToken.
 * Entries have sliding expiration only and high priority. Besides plain get, set, add, pop and
 * delete, it offers optimistic concurrency. Get with a token hands out a version token, and Set
 * with that token writes only if the entry still carries it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common
{
    public class HttpCacheWrap : GlobalCacheWrapBase, ICache2
    {
        /// <summary>
        /// Holds the stored value together with its sliding expiration, so an entry can be
        /// reinserted with the same expiration. The optional Token marks the version handed out to
        /// readers.
        /// </summary>
        [Serializable]
        private class ValueWithToken
        {
            public object Value { get; private set; }
            public TimeSpan SlidingExpiration { get; private set; }
            public string Token { get; set; }

            public ValueWithToken(object value, TimeSpan slidingExpiration, string token = null)
            {
                Value = value;
                SlidingExpiration = slidingExpiration;
                Token = token;
            }
        }

        /// <summary>
        /// Static, so the compare-and-write in token Set is serialized across all instances.
        /// </summary>
        private static readonly object TokenLock = new object();

        /// <summary>
        /// Yields the runtime cache's raw entries, including ones this class did not store. Entries
        /// stored here show their ValueWithToken wrapper as the value.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return HttpRuntime.Cache.GetEnumerator();
        }

        public HttpCacheWrap()
            : base(ConfigurationManager.Instance)
        {
            
        }

        /// <summary>
        /// A null manager falls back to the shared ConfigurationManager instance for the key
        /// prefix.
        /// </summary>
        public HttpCacheWrap(IConfigurationManager configurationManager)
            : base(configurationManager ?? ConfigurationManager.Instance)
        {
        }

        public TimeSpan DefaultExpiration
        {
            get { return DefaultSlidingExpiration; }
        }

        public object Get(string key)
        {
            var pair = HttpRuntime.Cache[key] as ValueWithToken;
            if (pair != null)
                return pair.Value;
            return null;
        }

        public void Set(string key, object value, TimeSpan slidingExpiration)
        {
            HttpRuntime.Cache.Insert(key, new ValueWithToken(value, slidingExpiration), null, Cache.NoAbsoluteExpiration, slidingExpiration, CacheItemPriority.High, null);
        }

        public void Set(IEnumerable<KeyValuePair<string, object>> values, TimeSpan slidingExpiration)
        {
            foreach (KeyValuePair<string, object> val in values) 
            {
                Set(val.Key, val.Value, slidingExpiration);
            }
        }

        public bool Add(string key, object value, TimeSpan slidingExpiration)
        {
            // An existing wrapped entry makes Add return false, so only the first caller stores
            // its value.
            if (HttpRuntime.Cache[key] is ValueWithToken) return false;
            
            HttpRuntime.Cache.Add(key, new ValueWithToken(value, slidingExpiration), null, Cache.NoAbsoluteExpiration, slidingExpiration, CacheItemPriority.High, null);
            return true;
        }

        public object Pop(string key)
        {
            // Reads before removing, so a missing key or a foreign entry yields null but is still
            // removed.
            var pair = HttpRuntime.Cache[key] as ValueWithToken;
            HttpRuntime.Cache.Remove(key);
            if (pair != null)
                return pair.Value;
            return null;
        }

        public object Get(string key, out object token)
        {
            var pair = HttpRuntime.Cache[key] as ValueWithToken;
            if (pair == null)
            {
                token = null;
                return null;
            }

            // Tokens are created lazily on first request. The entry is reinserted so the token
            // lives in the cache with the original sliding expiration.
            if (pair.Token == null)
            {
                pair.Token = Guid.NewGuid().ToString();
                HttpRuntime.Cache.Insert(key, pair, null, Cache.NoAbsoluteExpiration, pair.SlidingExpiration, CacheItemPriority.High, null);
            }
            token = pair.Token;
            return pair.Value;
        }

        public bool Set(string key, object value, TimeSpan slidingExpiration, object token)
        {
            lock (TokenLock)
            {
                var pair = HttpRuntime.Cache[key] as ValueWithToken;
                // Fails when the entry is gone or was rewritten since the token was issued.
                if (pair == null || pair.Token != (string)token)
                {
                    return false;
                }
                // Plain Set stores a new wrapper with no token, so each token allows one
                // successful write. The next Get with a token issues a fresh one.
                Set(key, value, slidingExpiration);
                return true;
            }
        }

        public void Delete(string key)
        {
            HttpRuntime.Cache.Remove(key);
        }
    }
}
