/*
 * Accepts a crawl request only when ClassIds contains the exact string "all" and then just replies
 * OK. Any other list, even "ALL" in capitals, gets BADCLASS.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class LruCrawlerCrawlCommand : LruCrawlerCommandBase
    {
        public List<string> ClassIds { get; set; }

        public LruCrawlerCrawlCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            if (!ClassIds.Contains("all"))
                return new Result(Constants.StatusBadClass);

            return new Result(Constants.StatusOk);
        }

        public override string ToString()
        {
            return $"[LruCrawlerCrawlCommand(ClassIds={string.Join(" ", ClassIds)})]";
        }
    }
}
