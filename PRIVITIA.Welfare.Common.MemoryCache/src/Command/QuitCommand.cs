/*
 * Replies with the QUIT status and nothing else; it does no work on the cache or its statistics.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class QuitCommand : CommandBase
    {
        public QuitCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            return new Result(Constants.StatusQuit);
        }

        public override string ToString()
        {
            return $"[QuitCommand()]";
        }
    }
}
