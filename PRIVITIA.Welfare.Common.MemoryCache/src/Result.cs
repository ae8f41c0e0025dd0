/*
 * Carries a command's status text, optionally with cache objects or a key/value dataset; only
 * Status is set here.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public class Result
    {
        public string Status { get; set; }

        public List<CacheObject> Objects { get; set; }

        public Dictionary<string, string> Dataset { get; set; }

        public Result(string status)
        {
            Status = status;
        }
    }
}
