/*
 * Writes one Result to the given stream and returns nothing to the caller.
 */
using System.IO;

namespace PRIVITIA.Welfare.Common.MemoryCache.Protocol
{
    public interface IResultWriter
    {
        void Write(Stream writer, Result result);
    }
}
