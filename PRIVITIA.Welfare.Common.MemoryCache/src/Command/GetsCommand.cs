/*
 * Get variant that makes sure each returned object has a non-zero CAS value, taking the first
 * eight bytes of a fresh GUID when none is set.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class GetsCommand : GetCommandBase
    {
        public GetsCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        protected override void EnsureCas(CacheObject obj)
        {
            // The lock and the zero check together keep a value once it is set, even when gets run
            // at the same time.
            lock (obj)
            {
                if (obj.Cas != 0)
                    return;

                var g = Guid.NewGuid();

                obj.Cas = BitConverter.ToInt64(g.ToByteArray(), 0);
            }
        }

        public override string ToString()
        {
            return $"[GetsCommand(Keys={string.Join(" ", Keys)})]";
        }
    }
}
