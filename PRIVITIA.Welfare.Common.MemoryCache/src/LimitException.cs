/*
 * Raised by StreamUtil.ReadUntil when a read passes its byte cap; MaxSize holds that cap.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    [Serializable]
    public class LimitException : MemoryCacheException
    {
        public long MaxSize { get; set; }

        public LimitException(string message, long maxSize)
            : base(message)
        {
            MaxSize = maxSize;
        }
    }
}
