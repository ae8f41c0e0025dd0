/*
 * Keeps cache entries in an in-process dictionary with sliding expiration, behind the same ICache2
 * interface as the ASP.NET cache. One lock on the dictionary guards every access. Expired entries
 * are removed only when a lookup finds them, and each successful read restarts the entry's timer.
 * Get with a token and the token-taking Set give optimistic concurrency: a write succeeds only
 * while the entry still holds the token that was read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Caching;
using PRIVITIA.Welfare.Common.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public class MemoryCacheWrap : ICache2
    {
        private class MemoryCacheWrapItem
        {
            public DateTime LastTouched { get; private set; }
            public TimeSpan SlidingExpiration { get; set; }
            public object Value { get; set; }
            public string Token { get; set; }

            public MemoryCacheWrapItem()
            {
                Touch();
            }

            public bool IsExpired
            {
                get
                {
                    // TimeSpan.MinValue marks an entry that never expires.
                    if (SlidingExpiration == TimeSpan.MinValue)
                    {
                        return false;
                    }

                    // An entry touched at 10:00:00 with a 20-minute window is expired at any check
                    // after 10:20:00. A zero window expires at the first check after the moment it
                    // was touched.
                    return DateTime.UtcNow > LastTouched.Add(SlidingExpiration);
                }
            }

            public void Touch()
            {
                LastTouched = DateTime.UtcNow;
            }
        }

        private readonly Dictionary<string, MemoryCacheWrapItem> _items;

        public MemoryCacheWrap()
        {
            _items = new Dictionary<string, MemoryCacheWrapItem>();
        }

        #region ICache Members

        public object this[string key]
        {
            get { return Get(key); }
            set { Set(key, value, this.DefaultExpiration); }
        }

        public void Insert(string key, object value, TimeSpan slidingExpiration)
        {
            Set(key, value, slidingExpiration);
        }

        /// <summary>
        /// Dependencies, absolute expiration and priority are ignored; only the sliding window is
        /// stored.
        /// </summary>
        public void Insert(string key, object value, CacheDependency dependencies, DateTime absoluteExpiration,
                           TimeSpan slidingExpiration, CacheItemPriority priority,
                           CacheItemRemovedCallback onRemoveCallback)
        {
            // TimeSpan.MinValue, which otherwise means never expire, is rejected here. A removal
            // callback is rejected too, because removal never notifies anyone.
            if (slidingExpiration == TimeSpan.MinValue)
            {
                throw new NotSupportedException("only slidingExpiration supported");
            }

            if (onRemoveCallback != null)
            {
                throw new NotSupportedException("onRemoveCallback not supported");
            }

            Set(key, value, slidingExpiration);
        }

        #endregion

        public object Remove(string key)
        {
            lock (_items)
            {
                var value = Get(key);
                Delete(key);
                return value;
            }
        }

        public System.TimeSpan DefaultExpiration
        {
            get { return new TimeSpan(0, 20, 0); }
        }

        /// <summary>
        /// Returns null both for a missing key and for a stored null value, so the two cannot be
        /// told apart.
        /// </summary>
        public object Get(string key)
        {
            lock (_items)
            {
                var item = GetAndExpireUnlocked(key);
                if (item == null)
                {
                    return null;
                }
                item.Touch();
                return item.Value;
            }
        }

        public void Set(string key, object value, System.TimeSpan slidingExpiration)
        {
            lock (_items)
            {
                // Always stores a new item, so the timer restarts and any token is dropped; a
                // later token-based Set with the old token then returns false.
                _items[key] = new MemoryCacheWrapItem() { SlidingExpiration = slidingExpiration, Value = value };
            }
        }

        public void Set(IEnumerable<KeyValuePair<string, object>> values, System.TimeSpan slidingExpiration)
        {
            values.ForEach(keyValue => Set(keyValue.Key, keyValue.Value, slidingExpiration));
        }

        /// <summary>
        /// Succeeds only when the key is missing or expired. The nested Set takes the lock again,
        /// which works because C# locks are re-entrant on the same thread.
        /// </summary>
        public bool Add(string key, object value, System.TimeSpan slidingExpiration)
        {
            lock (_items)
            {
                if (GetAndExpireUnlocked(key) != null)
                {
                    return false;
                }

                Set(key, value, slidingExpiration);
                return true;
            }
        }

        /// <summary>
        /// Reads and removes under one lock, so two callers can never both get the same value.
        /// </summary>
        public object Pop(string key)
        {
            lock (_items)
            {
                var item = GetAndExpireUnlocked(key);
                if (item == null)
                {
                    return null;
                }

                _items.Remove(key);
                return item.Value;
            }
        }

        public object Get(string key, out object token)
        {
            lock (_items)
            {
                var item = GetAndExpireUnlocked(key);
                if (item == null)
                {
                    token = null;
                    return null;
                }

                item.Touch();
                // The token is created the first time a token-returning Get sees the entry, then
                // reused, so readers of the same version get the same token.
                if (item.Token == null)
                {
                    item.Token = Guid.NewGuid().ToString();
                }
                token = item.Token;
                return item.Value;
            }
        }

        public bool Set(string key, object value, System.TimeSpan slidingExpiration, object token)
        {
            lock (_items)
            {
                var item = GetAndExpireUnlocked(key);
                // Tokens are compared as strings. A null token matches only an entry that has
                // never handed one out, and a non-string token never matches.
                if (item == null || item.Token != token as string)
                {
                    return false;
                }

                // The item is replaced, so the token just used stops matching and the next Get
                // hands out a new one.
                Set(key, value, slidingExpiration);
                return true;

            }
        }

        public void Delete(string key)
        {
            lock (_items)
            {
                if (_items.ContainsKey(key))
                {
                    _items.Remove(key);
                }
            }
        }

        /// <summary>
        /// Returns a snapshot array, which can still list expired entries, since expiry is checked
        /// only on lookup.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get
            {
                lock (_items)
                {
                    return _items.Keys.ToArray();
                }
            }
        }

        /// <summary>
        /// Must be called with the lock held. Besides finding the entry, it deletes an expired one,
        /// so every lookup can change the dictionary.
        /// </summary>
        private MemoryCacheWrapItem GetAndExpireUnlocked(string key)
        {
            if (_items.ContainsKey(key) == false)
            {
                return null;
            }

            var item = _items[key];

            if (item.IsExpired)
            {
                _items.Remove(key);
                return null;
            }

            return item;
        }
    }
}
