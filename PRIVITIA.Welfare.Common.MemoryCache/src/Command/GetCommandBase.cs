/*
 * Shared lookup for get-style commands: under the reader lock it fetches each key in Keys, drops
 * misses, and counts hits and misses in the get statistics. Each found object passes through
 * EnsureCas before it is added to the result, so subclasses can adjust it.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public abstract class GetCommandBase : CommandBase
    {
        public List<string> Keys { get; set; }

        protected GetCommandBase(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            CacheContext.Statistics.IncCommandsGet();

            using (CacheContext.AcquireReaderLock())
            {
                var result = new Result(Constants.StatusEmpty) { Objects = new List<CacheObject>() };

                foreach (var key in Keys)
                {
                    var obj = CacheContext.GetKey(key);

                    if (obj == null)
                    {
                        CacheContext.Statistics.IncGetMisses(key);
                        continue;
                    }

                    CacheContext.Statistics.IncGetHits();

                    EnsureCas(obj);

                    result.Objects.Add(obj);
                }

                return result;
            }
        }

        /// <summary>
        /// Does nothing here; GetsCommand overrides it to assign a CAS value.
        /// </summary>
        protected virtual void EnsureCas(CacheObject obj)
        {
        }
    }
}
