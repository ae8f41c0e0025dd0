/*
 * Stores an item whether or not the key exists. After the size check it counts a set, writes the
 * key under the writer lock and then repeats the write through SyncSetKey outside the lock,
 * passing IsSync to both. IsSync is false unless the constructor argument or the property sets it.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class SetCommand : StorageCommandBase, ISyncCommand
    {
        public bool IsSync { get; set; }

        public SetCommand(ICacheContext cacheContext, bool isSync = false)
            : base(cacheContext)
        {
            IsSync = isSync;
        }

        public override Result Execute()
        {
            if (Bytes != Data.Length)
            {
                return new Result(
                    $"{Constants.StatusClientError} item size {Bytes} greater than max {CacheContext.Configuration.ItemMaxSizeBytes}");
            }

            CacheContext.Statistics.IncCommandsSet();

            using (CacheContext.AcquireWriterLock())
            {
                CacheContext.SetKey(Key, Data, Flags, ExpTime, IsSync);
            }

            CacheContext.SyncSetKey(Key, Data, Flags, ExpTime, IsSync);
            return new Result(Constants.StatusStored);
        }

        public override string ToString()
        {
            return ToString(nameof(SetCommand));
        }
    }
}
