/*
 * Binds BaseCache to the CacheWrapType.LocalCache store for one domain.
 */
using PRIVITIA.Welfare.Common.MemoryCache.Client;

namespace WE.Cache
{
    public class LocalCache<T> : BaseCache<T>
    {
        public LocalCache(string domainId)
            : base(domainId, CacheWrapType.LocalCache)
        {
        }
    }
}
