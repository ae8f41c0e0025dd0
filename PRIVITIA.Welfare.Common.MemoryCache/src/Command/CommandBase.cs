/*
 * Shared base for cache commands: it holds the cache context given at construction plus the
 * restricted and no-reply flags that callers set.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public abstract class CommandBase : ICommand
    {
        public bool RestrictedCommand { get; set; }

        protected readonly ICacheContext CacheContext;

        protected CommandBase(ICacheContext cacheContext)
        {
            CacheContext = cacheContext;
        }

        public bool NoReply { get; set; }

        public abstract Result Execute();
    }
}
