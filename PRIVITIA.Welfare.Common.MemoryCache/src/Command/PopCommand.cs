/*
 * Removes and returns items in one step. Under the writer lock each key in Keys is looked up and
 * counted as a pop hit or miss; a found item is removed and added to the reply. Removals go out
 * through SyncRemoveKey only after the lock is released, one call per removed key. It replaces the
 * GetCommandBase lookup and never calls EnsureCas.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class PopCommand : GetCommandBase
    {
        public PopCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            CacheContext.Statistics.IncCommandsPop();

            var keysToSync = new List<string>();
            var result = new Result(Constants.StatusEmpty) { Objects = new List<CacheObject>() };

            using (CacheContext.AcquireWriterLock())
            {
                foreach (var key in Keys)
                {
                    var obj = CacheContext.GetKey(key);

                    if (obj == null)
                    {
                        CacheContext.Statistics.IncPopMisses();
                        continue;
                    }

                    CacheContext.Statistics.IncPopHits();

                    CacheContext.RemoveKey(key);
                    keysToSync.Add(key);

                    result.Objects.Add(obj);
                }
            }

            keysToSync.ForEach(k => CacheContext.SyncRemoveKey(k));

            return result;
        }

        public override string ToString()
        {
            return $"[PopCommand(Keys={string.Join(" ", Keys)})]";
        }
    }
}
