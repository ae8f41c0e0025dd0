/*
 * Removes a key under the writer lock, answering DELETED or NOT_FOUND, and counts the command plus
 * per-key hits and misses.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class DeleteCommand : CommandBase, ISyncCommand, ICommand
    {
        public string Key { get; set; }

        public bool IsSync { get; set; }

        public DeleteCommand(ICacheContext cacheContext, bool isSync = false) : base(cacheContext)
        {
            IsSync = isSync;
        }
        public override Result Execute()
        {
            // Counted before locking, so every attempt is recorded whether or not the key exists.
            CacheContext.Statistics.IncCommandsDelete();
            using (CacheContext.AcquireWriterLock())
            {
                if (!CacheContext.ContainsKey(Key))
                {
                    CacheContext.Statistics.IncDeleteMisses(Key);
                    return new Result("NOT_FOUND");
                }
                CacheContext.RemoveKey(Key, IsSync);
                CacheContext.Statistics.IncDeleteHits(Key);
            }
            // Runs only after a successful removal, outside the lock, with the same IsSync flag
            // that was passed to RemoveKey.
            CacheContext.SyncRemoveKey(Key, IsSync);
            return new Result("DELETED");
        }

        public override string ToString()
        {
            return string.Format("[DeleteCommand(Key={0})]", Key);
        }
    }
}
