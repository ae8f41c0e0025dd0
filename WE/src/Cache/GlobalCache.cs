using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.MemoryCache.Client;

namespace WE.Cache
{
    public class GlobalCache<T> : BaseCache<T>
    {
        public GlobalCache(IConfigurationDomain domain)
            : this(domain.DomainId)
        {
        }

        public GlobalCache(string domainId)
            : base(domainId, CacheWrapType.HttpCache)
        {
        }
    }

    public abstract class BaseCache<T> : IGlobalCache<T>, ILocalCache<T>
    {
        private readonly CacheWrap _cache;
        protected readonly string DomainId;

        protected BaseCache(string domainId, CacheWrapType cacheType)
        {
            _cache = new CacheWrap(domainId, false, cacheType);
            DomainId = domainId;
        }

        /// <summary>
        /// Push the specified item onto the cache. No matter what, this wont return.
        /// Cache item gets inserted or updated.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="item">The item to cache.</param>
        public void Push(string key, T item)
        {
            _cache.Set(key, item, _cache.DefaultExpiration);
        }

        public void Push(string key, T item, System.TimeSpan slidingExpiration)
        {
            _cache.Set(key, item, slidingExpiration);
        }

        /// <summary>
        /// Pop an item off the cache. This item is removed from the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The cached value. Value is removed from cache.</returns>
        public T Pop(string key)
        {
            var item = _cache.Pop(key);
            return item == null ? default(T) : (T)item;
        }

        /// <summary>
        /// Peek - retrieve an item from cache, this item is not removed from cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The cached value. This value is not removed from cache.</returns>
        public T Peek(string key)
        {
            var item = _cache.Get(key);
            return item == null ? default(T) : (T)item;
        }

        /// <summary>
        /// Gets the specified item from the cache but with a token set by the caller so that 
        /// in a multitreaded scenario only the first thread to request that item actually 
        /// calls into the database and the remaining threads simply wait/block so they can 
        /// retrieve the value when it is eventually set. Use this method if just returning 
        /// null/default of T is what you want. If you wish to instantiate the element 
        /// if it is not in the cache, use PeekOrCreate.
        /// </summary>
        /// <param name="key">The key which uniquely identifies the element to get from cache</param>
        /// <param name="token">A string that is passed out of this method - it will not be null, and will be set by this 
        /// method the first time it is accessed with the same key. Subequent requests with the same key will retrieve 
        /// the token. It is the caller's responsibility to persist this token and pass it in as an argument on 
        /// subsequent calls with the same key to determine the winner, or the first thread to request the element 
        /// by key from cache. Default arg = null indicates no token previously set.</param>
        public T Peek(string key, out object token)
        {
            var item = _cache.Get(key, out token);
            return item == null ? default(T) : (T)item;
        }

        public bool Push(string key, T value, System.TimeSpan slidingExpiration, object token)
        {
            return _cache.Set(key, value, slidingExpiration, token);
        }

        public void Push(string key, T value, System.DateTime absoluteExpiration)
        {
            throw new System.NotImplementedException();
        }

        public T PeekOrCreate(string key, out object token)
        {
            var result = this.Peek(key, out token);
            if (result != null || token != null)
            {
                if (token is string)
                {
                    return result;
                }

                if (token is long && (long)token != 0)
                {
                    return result;
                }
            }

            // add a new instance to the cache and return it
            _cache.Add(key, BaseCache<T>.GetInstance<T>()(), _cache.DefaultExpiration);

            return this.Peek(key, out token);
        }

        public void Insert(string key, object value, System.TimeSpan slidingExpiration)
        {
            _cache.Set(key, value, slidingExpiration);
        }

        public object Remove(string key)
        {
            return _cache.Pop(key);
        }

        public object this[string parameterName]
        {
            get { return _cache.Get(parameterName); }
            set { _cache.Set(parameterName, value, _cache.DefaultExpiration); }
        }

        private static System.Func<TU> GetInstance<TU>()
        {
            var constructor = typeof(TU).GetConstructor(System.Type.EmptyTypes);

            if (constructor != null)
            {
                return () => (TU)constructor.Invoke(null);
            }

            throw new System.Exception(string.Format(
                "PeekOrCreate was called for key that doesn't exist in the cache. Type: {0} doesn't have a default(parameterless) constructor. Either add a default constructor to your type or use Push().",
                typeof(TU)));
        }
    }
}
