/*
 * Holds one cached entry: the stored bytes plus the flags, expiration time and compare-and-swap
 * value that clients send. It also carries the key, size, last-touch time and optional lifetime
 * inherited from LruCacheObject.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public class CacheObject : LruCacheObject
    {
        /// <summary>
        /// Compare And Swap value.
        /// </summary>
        public long Cas { get; set; }
        /// <summary>
        /// Data blob.
        /// </summary>
        public byte[] Data { get; set; }
        /// <summary>
        /// Expiration time.
        /// </summary>
        public int ExpTime { get; set; }
        /// <summary>
        /// Flags.
        /// </summary>
        public int Flags { get; set; }

        public CacheObject()
        {
        }

        /// <summary>
        /// Copies every property one by one. Data is an array, so the copy shares the same byte
        /// buffer as obj rather than getting its own.
        /// </summary>
        public CacheObject(CacheObject obj)
        {
            ExpiresAfter = obj.ExpiresAfter;
            Key = obj.Key;
            Data = obj.Data;
            Size = obj.Size;
            Touched = obj.Touched;
            Flags = obj.Flags;
            ExpTime = obj.ExpTime;
            Cas = obj.Cas;
        }

        public override string ToString()
        {
            return string.Format("PRIVITIA.Welfare.Common.MemoryCache.CacheObject[Data={0}, ExpTime={1}, Flags={2}, Key={3}, Touched={4}]", Data == null ? 0 : Data.Length, ExpTime, Flags, Key, Touched);
        }
    }
}
