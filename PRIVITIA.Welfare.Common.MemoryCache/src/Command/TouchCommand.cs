/*
 * Changes only the expiry of an existing item. Under the writer lock it fetches the item, counts a
 * touch hit or miss, and stores the same data and flags with the new ExpTime. The same values then
 * go through SyncSetKey after the lock. A missing key gives NOT_FOUND and no sync.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class TouchCommand : CommandBase
    {
        public string Key { get; set; }
        public int ExpTime { get; set; }

        public TouchCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            CacheContext.Statistics.IncCommandsTouch();
            CacheObject obj;

            using (CacheContext.AcquireWriterLock())
            {
                obj = CacheContext.GetKey(Key);

                if (obj == null)
                {
                    CacheContext.Statistics.IncTouchMisses();
                    return new Result(Constants.StatusNotFound);
                }

                CacheContext.Statistics.IncTouchHits();

                CacheContext.SetKey(Key, obj.Data, obj.Flags, ExpTime);
            }

            CacheContext.SyncSetKey(Key, obj.Data, obj.Flags, ExpTime);
            return new Result(Constants.StatusTouched);
        }

        public override string ToString()
        {
            return $"[TouchCommand(Key={Key}, ExpTime={ExpTime})]";
        }
    }
}
