/*
 * Signals a malformed data block in TextCommandReader: a negative length or no CR LF ending.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache.Protocol
{
    [Serializable]
    public class ProtocolException : MemoryCacheException
    {
        public ProtocolException(string message)
            : base(message)
        {
        }
    }
}
