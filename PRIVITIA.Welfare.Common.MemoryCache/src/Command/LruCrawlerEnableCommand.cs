/*
 * Handles the enable request by calling Start on the cache context and replying OK; what Start
 * begins is up to the context.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class LruCrawlerEnableCommand : LruCrawlerCommandBase
    {
        public LruCrawlerEnableCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            CacheContext.Start();

            return new Result(Constants.StatusOk);
        }

        public override string ToString()
        {
            return $"[LruCrawlerEnableCommand()]";
        }
    }
}
