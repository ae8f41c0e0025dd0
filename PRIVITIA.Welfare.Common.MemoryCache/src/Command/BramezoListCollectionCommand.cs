/*
 * Answers a list-collection request with the keys the cache context returns for one collection,
 * wrapping each key in a cache object and counting the request as a hit or a miss.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class BramezoListCollectionCommand : CommandBase
    {
        public string Collection { get; set; }

        public BramezoListCollectionCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            CacheContext.Statistics.IncCommandsListCollection();

            using (CacheContext.AcquireReaderLock())
            {
                // Only Key is filled in on each object; Data, Flags and the other fields keep
                // their defaults.
                var result = new Result(Constants.StatusEmpty) { Objects = new List<CacheObject>() };

                foreach (var key in CacheContext.ListCollection(Collection))
                {
                    result.Objects.Add(new CacheObject() { Key = key });
                }

                // Zero keys counts as one miss, and any non-empty list counts as one hit whatever
                // its length, not one per key.
                if (result.Objects.Count == 0)
                    CacheContext.Statistics.IncListCollectionMisses();
                else
                    CacheContext.Statistics.IncListCollectionHits();

                return result;
            }
        }
    }
}
