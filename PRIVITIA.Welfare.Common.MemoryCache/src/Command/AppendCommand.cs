/*
 * Appends the payload to an existing item's bytes, keeping that item's flags and expiry, and
 * answers STORED, NOT_STORED when the key is absent, or CLIENT_ERROR. The read, size check and
 * write all happen under the writer lock, so the concatenation is built on the current value.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class AppendCommand : StorageCommandBase
    {
        public AppendCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            if (base.Bytes != base.Data.Length)
            {
                return new Result(string.Format("{0} item size {1} greater than max {2}", "CLIENT_ERROR", base.Bytes, base.CacheContext.Configuration.ItemMaxSizeBytes));
            }
            // Declared outside the lock so SyncSetKey can still use them after the lock is
            // released.
            byte[] newData;
            CacheObject cached;
            using (base.CacheContext.AcquireWriterLock())
            {
                if (!base.CacheContext.ContainsKey(Key))
                {
                    return new Result("NOT_STORED");
                }
                cached = base.CacheContext.GetKey(Key);
                int totalLength = cached.Data.Length + base.Data.Length;
                // Example: 10 cached bytes plus 5 new bytes gives 15; if ItemMaxSizeBytes is below
                // 15, nothing is written.
                if (totalLength > base.CacheContext.Configuration.ItemMaxSizeBytes)
                {
                    return new Result(string.Format("{0} combined item size {1} greater than max {2}", "CLIENT_ERROR", totalLength, base.CacheContext.Configuration.ItemMaxSizeBytes));
                }
                newData = new byte[totalLength];
                // The old bytes go first, and the new ones start at offset cached.Data.Length.
                Array.Copy(cached.Data, newData, cached.Data.Length);
                Array.Copy(base.Data, 0, newData, cached.Data.Length, base.Data.Length);
                base.CacheContext.SetKey(Key, newData, cached.Flags, cached.ExpTime, false);
            }
            base.CacheContext.SyncSetKey(Key, newData, cached.Flags, cached.ExpTime, false);
            return new Result("STORED");
        }

        public override string ToString()
        {
            return base.ToString("AppendCommand");
        }
    }
}
