/*
 * Base state for an entry tracked by key, size and last-touch time, with an optional lifetime.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public abstract class LruCacheObject
    {
        public TimeSpan ExpiresAfter { get; set; }
        public string Key { get; set; }
        public int Size { get; set; }
        public DateTime Touched { get; set; }

        protected LruCacheObject()
        {
            ExpiresAfter = TimeSpan.MinValue;
        }

        public bool IsExpired
        {
            get
            {
                // TimeSpan.MinValue means no lifetime, so the entry never reports expired.
                // Otherwise, e.g. Touched 10:00 UTC with 5 minutes, IsExpired turns true after
                // 10:05 UTC.
                if (ExpiresAfter != TimeSpan.MinValue)
                {
                    return Touched.Add(ExpiresAfter) < DateTime.UtcNow;
                }
                return false;
            }
        }
    }
}
