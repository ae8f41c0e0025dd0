/*
 * Replaces an item only when the caller's CasUnique matches the stored Cas value, all under the
 * writer lock. Each outcome bumps exactly one CAS counter: misses for an absent key (NOT_STORED),
 * bad value for a mismatch (EXISTS), and hits just before the write (STORED).
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class CasCommand : StorageCommandBase
    {
        public CasCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            if (base.Bytes != base.Data.Length)
            {
                return new Result(string.Format("{0} item size {1} greater than max {2}", "CLIENT_ERROR", base.Bytes, base.CacheContext.Configuration.ItemMaxSizeBytes));
            }
            using (base.CacheContext.AcquireWriterLock())
            {
                if (!base.CacheContext.ContainsKey(Key))
                {
                    base.CacheContext.Statistics.IncCasMisses();
                    return new Result("NOT_STORED");
                }
                if (base.CacheContext.GetKey(Key).Cas != CasUnique)
                {
                    base.CacheContext.Statistics.IncCasBadValue();
                    return new Result("EXISTS");
                }
                base.CacheContext.Statistics.IncCasHits();
                // Flags and expiry come from the command, not from the stored item, unlike
                // AppendCommand.
                base.CacheContext.SetKey(Key, base.Data, base.Flags, base.ExpTime, false);
            }
            // Reached only after a successful swap, once the lock is already released.
            base.CacheContext.SyncSetKey(Key, base.Data, base.Flags, base.ExpTime, false);
            return new Result("STORED");
        }

        public override string ToString()
        {
            return base.ToString("CasCommand");
        }
    }
}
