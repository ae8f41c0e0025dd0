/*
 * Clears the whole cache under the writer lock after counting the flush, and always answers OK.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class FlushAllCommand : CommandBase
    {
        public FlushAllCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        /// <summary>
        /// Written as the flush_all argument by TextCommandWriter.
        /// </summary>
        public int Delay { get; set; }

        public override Result Execute()
        {
            CacheContext.Statistics.IncCommandsFlush();
            using (CacheContext.AcquireWriterLock())
            {
                CacheContext.Clear();
            }
            return new Result("OK");
        }

        public override string ToString()
        {
            // Formatting with no arguments yields just the literal text.
            return string.Format("[FlushAllCommand()]", new object[0]);
        }
    }
}
