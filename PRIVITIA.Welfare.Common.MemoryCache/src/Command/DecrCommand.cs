/*
 * Decrement command that hands the base class a saturating subtraction and routes statistics to
 * the decrement counters.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class DecrCommand : IncrDecrCommandBase
    {
        public DecrCommand(ICacheContext cacheContext)
            : base(cacheContext, (v, decr) => v < decr ? 0 : v - decr)
        {
        }

        protected override void IncrCommands()
        {
            CacheContext.Statistics.IncCommandsDecr();
        }

        protected override void IncrHits()
        {
            CacheContext.Statistics.IncDecrHits();
        }

        protected override void IncrMisses()
        {
            CacheContext.Statistics.IncDecrMisses();
        }

        public override string ToString()
        {
            return string.Format("[DecrCommand(Key={0}, Value={1})]", base.Key, Value);
        }
    }
}
