/*
 * Looks up each requested key through PeekKey under the reader lock and returns the objects it
 * finds. Unlike the get path in GetCommandBase, it skips EnsureCas and updates the peek counters,
 * one hit or miss per key.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class BramezoPeekCommand : GetCommandBase
    {
        public BramezoPeekCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            CacheContext.Statistics.IncCommandsPeek();

            using (CacheContext.AcquireReaderLock())
            {
                var result = new Result(Constants.StatusEmpty) { Objects = new System.Collections.Generic.List<CacheObject>() };

                foreach (var key in Keys)
                {
                    var obj = CacheContext.PeekKey(key);

                    // A missing key is simply left out, so the reply can hold fewer objects than
                    // Keys.
                    if (obj == null)
                    {
                        CacheContext.Statistics.IncPeekMisses();
                        continue;
                    }

                    CacheContext.Statistics.IncPeekHits();

                    result.Objects.Add(obj);
                }

                return result;
            }
        }
    }
}
