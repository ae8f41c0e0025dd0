/*
 * Stores an item only when its key is absent, answering STORED, NOT_STORED or a CLIENT_ERROR line.
 * The presence check and the write run under one writer lock, so no other writer can add the key
 * in between; SyncSetKey runs after the lock is released, and only when the item was stored.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class AddCommand : StorageCommandBase, ISyncCommand, ICommand
    {
        public bool IsSync { get; set; }

        public AddCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            // Rejects the command when the declared byte count differs from the length of the
            // payload actually held.
            if (base.Bytes != base.Data.Length)
            {
                return new Result(string.Format("{0} item size {1} greater than max {2}", "CLIENT_ERROR", base.Bytes, base.CacheContext.Configuration.ItemMaxSizeBytes));
            }
            using (base.CacheContext.AcquireWriterLock())
            {
                if (base.CacheContext.ContainsKey(Key))
                {
                    return new Result("NOT_STORED");
                }
                base.CacheContext.SetKey(Key, base.Data, base.Flags, base.ExpTime, IsSync);
            }
            base.CacheContext.SyncSetKey(Key, base.Data, base.Flags, base.ExpTime, IsSync);
            return new Result("STORED");
        }

        public override string ToString()
        {
            return base.ToString("AddCommand");
        }
    }
}
