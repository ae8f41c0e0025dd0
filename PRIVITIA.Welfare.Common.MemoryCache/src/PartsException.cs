/*
 * Thrown by StringArrayUtil.Get; TextCommandParser.Parse turns it into an UnsupportedCommand.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    [Serializable]
    public class PartsException : MemoryCacheException
    {
        public PartsException(string message) : base(message)
        {
        }
    }
}
