/*
 * Only validates a sleep value: 0 to 1000000 inclusive gets OK and anything else a client error.
 * The value is not passed on to the cache context.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class LruCrawlerSleepCommand : LruCrawlerCommandBase
    {
        public int Microseconds { get; set; }

        public LruCrawlerSleepCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            if (Microseconds < 0 || Microseconds > 1000000)
                return new Result($"{Constants.StatusClientError} sleep must be between 0 and 1000000 inclusive");

            return new Result(Constants.StatusOk);
        }

        public override string ToString()
        {
            return $"[LruCrawlerSleepCommand(Microseconds={Microseconds})]";
        }
    }
}
