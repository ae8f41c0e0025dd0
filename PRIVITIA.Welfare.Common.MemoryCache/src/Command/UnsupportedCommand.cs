/*
 * Answers with a client error that repeats the Command text; it touches neither the cache nor its
 * statistics.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class UnsupportedCommand : CommandBase
    {
        public string Command { get; set; }

        public UnsupportedCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            return new Result($"{Constants.StatusClientError} Unsupported commmand {Command}");
        }

        public override string ToString()
        {
            return $"[UnsupportedCommand(Command={Command})]";
        }
    }
}
