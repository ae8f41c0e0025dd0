/*
 * Plain get command built on GetCommandBase; ToString lists its keys separated by spaces, e.g.
 * [GetCommand(Keys=a b)].
 */
using System.Linq;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class GetCommand : GetCommandBase
    {
        public GetCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override string ToString()
        {
            return string.Format("[GetCommand(Keys={0})]", string.Join(" ", Keys));
        }
    }
}
