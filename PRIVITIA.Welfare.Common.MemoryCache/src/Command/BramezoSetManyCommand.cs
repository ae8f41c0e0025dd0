/*
 * Stores several items from one data block: KeyBytes lists each key with its length, and Data
 * holds all the values back to back. After checking the block against Bytes and the sum of
 * lengths, it cuts one array per key and stores each under the writer lock. It then repeats every
 * store through SyncSetKey after the lock is released. All items share Flags, ExpTime and IsSync.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class BramezoSetManyCommand : StorageCommandBase, ISyncCommand
    {
        /// <summary>
        /// Order matters: each entry's bytes start right after those of the entries before it.
        /// </summary>
        public List<KeyValuePair<string, int>> KeyBytes { get; set; }

        public bool IsSync { get; set; }

        public BramezoSetManyCommand(ICacheContext cacheContext) : base(cacheContext)
        {
            KeyBytes = new List<KeyValuePair<string, int>>();
        }

        public override Result Execute()
        {
            if (Bytes != Data.Length)
            {
                return new Result(
                    $"{Constants.StatusClientError} item size {Bytes} greater than max {CacheContext.Configuration.ItemMaxSizeBytes}");
            }

            var totalDataToSet = KeyBytes.Sum(kv => kv.Value);

            if (Data.Length != totalDataToSet)
            {
                return new Result(
                    $"{Constants.StatusClientError} total size {Bytes} does not match individual item size sum {totalDataToSet}");
            }

            var setData = new List<SetData>();

            using (CacheContext.AcquireWriterLock())
            {
                // With entries (a,3) and (b,5) and 8 bytes of Data, a gets bytes 0 to 2 and offset
                // becomes 3, then b gets bytes 3 to 7.
                var offset = 0;
                foreach (var kv in KeyBytes)
                {
                    var itemData = new byte[kv.Value];

                    Array.Copy(Data, offset, itemData, 0, kv.Value);
                    offset += kv.Value;

                    CacheContext.SetKey(kv.Key, itemData, Flags, ExpTime, IsSync);
                    setData.Add(new SetData() { Key = kv.Key, Data = itemData });

                    CacheContext.Statistics.IncCommandsSet();
                }
            }

            setData.ForEach(sd => CacheContext.SyncSetKey(sd.Key, sd.Data, Flags, ExpTime, IsSync));

            // The reply lists the keys in KeyBytes order, duplicates included.
            return new Result($"{Constants.StatusStored} {string.Join(" ", KeyBytes.Select(kv => kv.Key))}");
        }

        public override string ToString()
        {
            return
                $"[BramezoSetMany(Keys={string.Join(" ", KeyBytes.Select(kv => $"{kv.Key} {kv.Value}"))}, Flags={Flags}, ExpTime={ExpTime}, Bytes={Bytes}, Data=[{Data?.Length ?? -1} bytes])]";
        }

        private class SetData
        {
            public string Key { get; set; }

            public byte[] Data { get; set; }
        }
    }
}
