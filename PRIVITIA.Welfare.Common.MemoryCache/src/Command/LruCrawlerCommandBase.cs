/*
 * Groups the LRU crawler commands under one type; it adds no members to CommandBase.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public abstract class LruCrawlerCommandBase : CommandBase
    {
        protected LruCrawlerCommandBase(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }
    }
}
