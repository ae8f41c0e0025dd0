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
            byte[] array;
            CacheObject key;
            using (base.CacheContext.AcquireWriterLock())
            {
                if (!base.CacheContext.ContainsKey(Key))
                {
                    return new Result("NOT_STORED");
                }
                key = base.CacheContext.GetKey(Key);
                int num = key.Data.Length + base.Data.Length;
                if (num > base.CacheContext.Configuration.ItemMaxSizeBytes)
                {
                    return new Result(string.Format("{0} combined item size {1} greater than max {2}", "CLIENT_ERROR", num, base.CacheContext.Configuration.ItemMaxSizeBytes));
                }
                array = new byte[num];
                Array.Copy(key.Data, array, key.Data.Length);
                Array.Copy(base.Data, 0, array, key.Data.Length, base.Data.Length);
                base.CacheContext.SetKey(Key, array, key.Flags, key.ExpTime, false);
            }
            base.CacheContext.SyncSetKey(Key, array, key.Flags, key.ExpTime, false);
            return new Result("STORED");
        }

        public override string ToString()
        {
            return base.ToString("AppendCommand");
        }
    }
}
