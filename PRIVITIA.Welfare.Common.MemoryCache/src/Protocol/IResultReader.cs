/*
 * Reads a Result from a stream. Separate methods handle plain, get, stats, single-key and all-keys
 * replies, so the caller must pick the one that fits the reply it expects.
 */
using System.IO;

namespace PRIVITIA.Welfare.Common.MemoryCache.Protocol
{
    public interface IResultReader
    {
        Result ReadResult(Stream stream);

        Result ReadGetResult(Stream stream);

        Result ReadStatsResult(Stream stream);
        Result ReadKeyResult(Stream stream);
        Result ReadGetAllKeysResult(Stream connectionStream);
    }
}
