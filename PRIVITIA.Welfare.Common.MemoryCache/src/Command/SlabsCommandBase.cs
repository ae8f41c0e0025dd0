/*
 * Groups the slab commands under one type; it adds no members to CommandBase.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public abstract class SlabsCommandBase : CommandBase
    {
        protected SlabsCommandBase(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }
    }
}
