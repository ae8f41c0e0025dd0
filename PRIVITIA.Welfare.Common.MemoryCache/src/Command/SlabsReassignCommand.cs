/*
 * Rejects every reassign request with BADCLASS whatever SourceClass and DestClass hold; both are
 * kept only for ToString.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class SlabsReassignCommand : SlabsCommandBase
    {
        public string SourceClass { get; set; }
        public string DestClass { get; set; }
        public SlabsReassignCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            return new Result(Constants.StatusBadClass);
        }

        public override string ToString()
        {
            return $"[SlabsReassignCommand(SourceClass={SourceClass}, DestClass={DestClass})]";
        }
    }
}
