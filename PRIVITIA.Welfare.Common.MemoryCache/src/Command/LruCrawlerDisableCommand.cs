/*
 * Handles the disable request by calling Stop on the cache context and replying OK; what Stop
 * halts is up to the context.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class LruCrawlerDisableCommand : LruCrawlerCommandBase
    {
        public LruCrawlerDisableCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            CacheContext.Stop();

            return new Result(Constants.StatusOk);
        }

        public override string ToString()
        {
            return $"[LruCrawlerDisableCommand()]";
        }
    }
}
