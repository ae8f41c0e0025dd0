/*
 * Replies with the VERSION status, one space and Constants.Version; no cache state is read.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class VersionCommand : CommandBase
    {
        public VersionCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            return new Result($"{Constants.StatusVersion} {Constants.Version}");
        }

        public override string ToString()
        {
            return $"[VersionCommand()]";
        }
    }
}
