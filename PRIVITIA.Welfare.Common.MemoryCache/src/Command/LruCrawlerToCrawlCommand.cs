/*
 * Replies OK for any MaxItems value; the value stays on the command and only shows up in ToString.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class LruCrawlerToCrawlCommand : LruCrawlerCommandBase
    {
        public uint MaxItems { get; set; }

        public LruCrawlerToCrawlCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            return new Result(Constants.StatusOk);
        }

        public override string ToString()
        {
            return $"[LruCrawlerToCrawlCommand(MaxItems={MaxItems})]";
        }
    }
}
