/*
 * Puts new bytes in front of an existing item's value and keeps that item's flags and expiry; a
 * missing key gives NOT_STORED. The combined value is built and stored under the writer lock, then
 * the store is repeated through SyncSetKey after the lock ends.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class PrependCommand : StorageCommandBase
    {
        public PrependCommand(ICacheContext cacheContext)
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

            byte[] newData;
            CacheObject cached;

            using (CacheContext.AcquireWriterLock())
            {
                if (!CacheContext.ContainsKey(Key))
                    return new Result(Constants.StatusNotStored);

                cached = CacheContext.GetKey(Key);

                var totalLength = cached.Data.Length + Data.Length;

                // The limit applies to the result: an item of 1000 bytes plus 100 new bytes
                // against a limit of 1024 gives a total of 1100, so the request is refused and the
                // item is left unchanged.
                if (totalLength > CacheContext.Configuration.ItemMaxSizeBytes)
                {
                    return new Result(
                        $"{Constants.StatusClientError} combined item size {totalLength} greater than max {CacheContext.Configuration.ItemMaxSizeBytes}");
                }

                newData = new byte[totalLength];

                Array.Copy(Data, 0, newData, 0, Data.Length);
                // The old value goes after the new bytes, starting at offset Data.Length.
                Array.Copy(cached.Data, 0, newData, Data.Length, cached.Data.Length);

                CacheContext.SetKey(Key, newData, cached.Flags, cached.ExpTime);
            }

            CacheContext.SyncSetKey(Key, newData, cached.Flags, cached.ExpTime);
            return new Result(Constants.StatusStored);
        }

        public override string ToString()
        {
            return ToString(nameof(PrependCommand));
        }
    }
}
