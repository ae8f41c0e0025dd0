using System;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.MemoryCache.Client;

namespace WE.Cache
{
    public class AbsoluteLocalCache<T> : AbsoluteBaseCache<T>
    {
        public AbsoluteLocalCache(IConfigurationDomain domain)
            : this(domain.DomainId)
        {
        }

        public AbsoluteLocalCache(string domainId)
            : base(domainId, CacheWrapType.LocalCache)
        {
        }
    }

    public class AbsoluteGlobalCache<T> : AbsoluteBaseCache<T>
    {
        public AbsoluteGlobalCache()
            : this(string.Empty)
        {
        }

        public AbsoluteGlobalCache(IConfigurationDomain domain)
            : this(domain.DomainId)
        {
        }

        public AbsoluteGlobalCache(string domainId)
            : base(domainId, CacheWrapType.HttpCache)
        {
        }
    }

    public abstract class AbsoluteBaseCache<T> : IGlobalCache<T>, ILocalCache<T>
    {
        private readonly CacheWrap _cache;

        [Serializable]
        private class CacheItem
        {
            public T Value { get; set; }
            public DateTime? ExpiredAfterUtc { get; set; }
        }

        protected AbsoluteBaseCache(string domainId, CacheWrapType cacheType)
        {
            _cache = new CacheWrap(domainId, false, cacheType);
        }

        /// <summary>
        /// Push the specified item onto the cache. No matter what, this wont return.
        /// Cache item gets inserted or updated.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="item">The item to cache.</param>
        public void Push(string key, T item)
        {
            _cache.Set(key, new CacheItem { Value = item }, _cache.DefaultExpiration);
        }

        public T Pop(string key)
        {
            var item = _cache.Pop(key) as CacheItem;
            if (item == null || HasExpired(item))
            {
                return default(T);
            }
            return item.Value;
        }

        public virtual T Peek(string key)
        {
            var item = _cache.Get(key) as CacheItem;
            if (item == null)
            {
                return default(T);
            }
            if (HasExpired(item))
            {
                _cache.Delete(key);
                return default(T);
            }
            return item.Value;
        }

        /// <summary>
        /// Gets the specified item from the cache but with a token set by the caller 
        /// so that in a multitreaded scenario only the first thread to request that 
        /// item actually calls into the database and the remaining threads simply wait
        /// or block so they can retrieve the value when it is eventually set. 
        /// </summary>
        /// <param name="key">The key which uniquely identifies the element to get from cache</param>
        /// <param name="token">A string that is passed out of this method - it will not be null, and will be 
        /// set by this method the first time it is accessed with the same key. Subequent requests with the 
        /// same key will retrieve the token. It is the caller's responsibility to persist this token and pass 
        /// it in as an argument on subsequent calls with the same key to determine the winner, or the first 
        /// thread to request the element by key from cache. Default arg = null indicates no token previously set.</param>
        /// <returns>The value associated with the supplied key value, or the default value of T if the key value 
        /// is not found in the cache or the item has expired.</returns>
        public virtual T Peek(string key, out object token)
        {
            var item = _cache.Get(key, out token) as CacheItem;
            if (item == null)
            {
                return default(T);
            }
            if (HasExpired(item))
            {
                _cache.Delete(key);
                return default(T);
            }
            return item.Value;
        }

        public void Push(string key, T value, System.TimeSpan slidingExpiration)
        {
            _cache.Set(key, new CacheItem { Value = value }, slidingExpiration);
        }

        public bool Push(string key, T value, System.TimeSpan slidingExpiration, object token)
        {
            return _cache.Set(key, new CacheItem { Value = value }, slidingExpiration, token);
        }

        public void Push(string key, T value, System.DateTime absoluteExpiration)
        {
            Insert(key, value, absoluteExpiration);
        }

        public void Insert(string key, object value, System.TimeSpan slidingExpiration)
        {
            _cache.Set(key, new CacheItem { Value = (T)value }, slidingExpiration);
        }

        public void Insert(string key, T value, DateTime absoluteExpiration)
        {
            _cache.Set(key, new CacheItem
            {
                Value = value,
                ExpiredAfterUtc = absoluteExpiration
            }, absoluteExpiration - DateTime.UtcNow
            );
        }

        [Obsolete("Use Push(key, value, slidingExpiration) or Insert(key, value, absoluteExpiration)", true)]
        public void Insert(string key, Object value, System.Web.Caching.CacheDependency dependencies, System.DateTime absoluteExpiration, System.TimeSpan slidingExpiration, System.Web.Caching.CacheItemPriority priority, System.Web.Caching.CacheItemRemovedCallback onRemoveCallback)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Remove the specified cache item from the cache.
        /// </summary>
        /// <param name="key">The key to remove.</param>
        public object Remove(string key)
        {
            return Pop(key);
        }

        public object this[string parameterName]
        {
            get { return Peek(parameterName); }
            set { Push(parameterName, (T)value); }
        }

        private static bool HasExpired(CacheItem cacheItem)
        {
            return cacheItem.ExpiredAfterUtc != null && DateTime.UtcNow > cacheItem.ExpiredAfterUtc.GetValueOrDefault();
        }
    }
}
