namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class BramezoGetAllKeysCommand : CommandBase
    {
        public BramezoGetAllKeysCommand(ICacheContext cacheContext)
            : base(cacheContext)
        {
            RestrictedCommand = true;
        }

        public override Result Execute()
        {
            System.Collections.Generic.Dictionary<string, string> keyValues;

            using (CacheContext.AcquireReaderLock())
            {
                keyValues = CacheContext.GetAllKeys();
            }

            var sw = new System.IO.StringWriter();
            foreach (var keyValue in keyValues)
            {
                sw.WriteLine(keyValue.Key + " " + keyValue.Value);
            }
            // the result writer ends the status line itself; a line end here too left an empty
            // line on the connection after END
            sw.Write("END");
            return new Result(sw.ToString());
        }
    }
}
