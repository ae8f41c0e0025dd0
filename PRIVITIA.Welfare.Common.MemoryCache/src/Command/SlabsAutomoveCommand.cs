/*
 * Only validates the automove mode: 0, 1 and 2 get OK and any other number a client error. The
 * mode is not passed to the cache context.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class SlabsAutomoveCommand : SlabsCommandBase
    {
        public int Mode { get; set; }

        public SlabsAutomoveCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            if (Mode < 0 || Mode > 2)
                return new Result($"{Constants.StatusClientError} mode must be between 0 and 2 inclusive");

            return new Result(Constants.StatusOk);
        }

        public override string ToString()
        {
            return $"[SlabsAutomoveCommand(Mode={Mode})]";
        }
    }
}
