/*
 * Overwrites an item only when its key already exists, using the new data, flags and expiry; an
 * absent key gives NOT_STORED and nothing is synced. The check and the store share one writer-lock
 * scope, and SyncSetKey follows after that scope ends.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class ReplaceCommand : StorageCommandBase
    {
        public ReplaceCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            if (Bytes != Data.Length)
            {
                return new Result(
                    $"{Constants.StatusClientError} item size {Bytes} greater than max {CacheContext.Configuration.ItemMaxSizeBytes}");
            }

            using (CacheContext.AcquireWriterLock())
            {
                if (!CacheContext.ContainsKey(Key))
                    return new Result(Constants.StatusNotStored);

                CacheContext.SetKey(Key, Data, Flags, ExpTime);
            }

            CacheContext.SyncSetKey(Key, Data, Flags, ExpTime);
            return new Result(Constants.StatusStored);
        }

        public override string ToString()
        {
            return ToString(nameof(ReplaceCommand));
        }
    }
}
