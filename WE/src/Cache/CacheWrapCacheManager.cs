/*
 * Stores and reads values of type T in an ICache2 under keys scoped to one identity, so the same
 * id used by two identities maps to two separate entries. The constructor rejects a
 * non-serializable T, and Push and Peek both build their key through GetCacheKey.
 */
using System;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.MemoryCache.Client;

namespace WE.Cache
{
    public class CacheWrapCacheManager<T>
    {
        private readonly string _identity;
        private readonly ICache2 _cacheWrap;

        public CacheWrapCacheManager(IExecutionContext context)
            : this(context.CurrentPrincipal.Identity.Name, new CacheWrap(context.CurrentDomain.DomainId, false, CacheWrapType.HttpCache))
        { }

        public CacheWrapCacheManager(string identity, ICache2 cacheWrap)
        {
            _identity = identity;
            _cacheWrap = cacheWrap;

            // Runs on every construction, so a non-serializable T throws before any cache access
            // happens.
            var t = typeof(T);
            if (!t.IsSerializable)
                throw new Exception(t.Name + " is not serializable. If we're running this in an environment with a distributed cache, cache-objects need to be serialized!");
        }

        public virtual void Push(string id, T value)
        {
            Push(id, value, new TimeSpan(2, 0, 0)); //2 hours default expiration
        }

        public virtual void Push(string id, T value, TimeSpan expirationTime)
        {
            var cacheKey = GetCacheKey(id);

            _cacheWrap.Set(cacheKey, value, expirationTime);
        }

        public virtual T Peek(string id)
        {
            var cacheKey = GetCacheKey(id);
            var result= _cacheWrap.Get(cacheKey);

            // A missing entry comes back as null and yields default(T); a stored value of another
            // type would throw on the cast.
            if (result != null)
                return (T)result;
            else
                return default(T);
        }

        internal string GetCacheKey(string id)
        {
            // Spaces are stripped first, so "x 1" and "x1" share one entry; identity "u1" with id
            // "x 1" gives key "u1+x1".
            id = id.Replace(" ", "");
            return $"{_identity}+{id}";
        }
    }
}
