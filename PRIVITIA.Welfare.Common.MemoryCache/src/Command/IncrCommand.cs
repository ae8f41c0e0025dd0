/*
 * Increment command: plugs an adding function into IncrDecrCommandBase, so a stored "10" with
 * Value 5 becomes "15". It routes the base class's three counter hooks to the incr statistics.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class IncrCommand : IncrDecrCommandBase
    {
        public IncrCommand(ICacheContext cacheContext)
            : base(cacheContext, (v, incr) => v + incr)
        {
        }

        protected override void IncrCommands()
        {
            CacheContext.Statistics.IncCommandsIncr();
        }

        protected override void IncrHits()
        {
            CacheContext.Statistics.IncIncrHits();
        }

        protected override void IncrMisses()
        {
            CacheContext.Statistics.IncIncrMisses();
        }

        public override string ToString()
        {
            return $"[IncrCommand(Key={Key}, Value={Value})]";
        }
    }
}
