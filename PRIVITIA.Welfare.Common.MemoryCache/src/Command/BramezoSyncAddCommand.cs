/*
 * Adds an item only when its key is absent and passes an explicit Touched time to SetKey. Unlike
 * Set, Replace and Prepend, it makes no SyncSetKey call afterwards.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class BramezoSyncAddCommand : AddCommand
    {
        public BramezoSyncAddCommand(ICacheContext cacheContext) : base(cacheContext)
        {
        }

        public DateTime Touched { get; set; }

        public override Result Execute()
        {
            if (Bytes != Data.Length)
            {
                return new Result(
                    $"{Constants.StatusClientError} item size {Bytes} greater than max {CacheContext.Configuration.ItemMaxSizeBytes}");
            }

            using (CacheContext.AcquireWriterLock())
            {
                // The existence check and the store sit in the same writer-lock scope, so the
                // check still holds when SetKey runs.
                if (CacheContext.ContainsKey(Key))
                    return new Result(Constants.StatusNotStored);

                CacheContext.SetKey(Key, Data, Flags, ExpTime, IsSync, Touched);

                return new Result(Constants.StatusStored);
            }
        }

        public override string ToString()
        {
            return ToString(nameof(BramezoSyncAddCommand));
        }
    }
}
