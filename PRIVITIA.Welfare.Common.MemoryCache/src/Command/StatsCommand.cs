/*
 * Builds the text reply to a stats request. The argument "reset" clears the statistics and sends
 * END alone. "verbose" lists the recorded missed and hit keys. Any other argument, null included,
 * gives the general STAT lines. Every STAT line ends in CRLF, while the closing END has none.
 */
using System;
using System.Diagnostics;

namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class StatsCommand : CommandBase
    {
        public string Argument { get; set; }

        public StatsCommand(ICacheContext cacheContext) : base(cacheContext)
        {
        }

        public override Result Execute()
        {
            var buf = new System.IO.StringWriter();

            switch (Argument)
            {
                case "reset":
                    CacheContext.ResetCacheStatistics();
                    break;
                case "verbose":
                    Verbose(buf);
                    break;
                default:
                    Normal(buf);
                    break;
            }

            buf.Write("END");

            return new Result(buf.ToString());
        }

        private void Normal(System.IO.TextWriter buf) 
        {
            buf.Write("STAT pid {0}\r\n", Process.GetCurrentProcess().Id);
            // Whole seconds since the process started, with both times in UTC and the fraction cut
            // off: a start 90.7 seconds ago gives 90.
            buf.Write("STAT uptime {0}\r\n", (long)DateTime.UtcNow.Subtract(Process.GetCurrentProcess().StartTime.ToUniversalTime()).TotalSeconds);
            // Unix time in whole seconds, counted from the epoch built on this line and taken from
            // UtcNow.
            buf.Write("STAT time {0}\r\n", (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
            buf.Write("STAT version {0}\r\n", Constants.Version);
            // Bytes per pointer times eight: 8 in a 64-bit process gives 64, and 4 gives 32.
            buf.Write("STAT pointer_size {0}\r\n", (IntPtr.Size * 8));

            // CPU usage is not measured, so both rusage lines always read 0.0.
            buf.Write("STAT rusage_user {0}.{1}\r\n", 0, 0);
            buf.Write("STAT rusage_system {0}.{1}\r\n", 0, 0);
            var stats = CacheContext.Statistics;

            buf.Write("STAT curr_items {0}\r\n", stats.CacheCount);
            // total_items and, below, reserved_fds are fixed at 0 rather than read from the
            // statistics.
            buf.Write("STAT total_items {0}\r\n", 0);
            buf.Write("STAT bytes {0}\r\n", stats.CacheBytes);
            buf.Write("STAT curr_connections {0}\r\n", stats.Connections);
            buf.Write("STAT total_connections {0}\r\n", stats.TotalConnections);
            // connection_structures repeats the current connection count.
            buf.Write("STAT connection_structures {0}\r\n", stats.Connections);
            buf.Write("STAT reserved_fds {0}\r\n", 0);

            buf.Write("STAT cmd_delete {0}\r\n", stats.CommandsDelete);
            buf.Write("STAT cmd_get {0}\r\n", stats.CommandsGet);
            buf.Write("STAT cmd_set {0}\r\n", stats.CommandsSet);
            buf.Write("STAT cmd_flush {0}\r\n", stats.CommandsFlushM);
            buf.Write("STAT cmd_touch {0}\r\n", stats.CommandsTouch);
            buf.Write("STAT cmd_pop {0}\r\n", stats.CommandsPop);
            buf.Write("STAT cmd_list_collections {0}\r\n", stats.CommandsListCollection);

            buf.Write("STAT get_hits {0}\r\n", stats.HitsGetM);
            buf.Write("STAT get_misses {0}\r\n", stats.MissesGetM);
            buf.Write("STAT peek_hits {0}\r\n", stats.HitsPeek);
            buf.Write("STAT peek_misses {0}\r\n", stats.MissesPeek);
            buf.Write("STAT delete_hits {0}\r\n", stats.HitsDeleteM);
            buf.Write("STAT delete_misses {0}\r\n", stats.MissesDeleteM);
            buf.Write("STAT incr_hits {0}\r\n", stats.HitsIncrM);
            buf.Write("STAT incr_misses {0}\r\n", stats.MissesIncrM);
            buf.Write("STAT decr_hits {0}\r\n", stats.HitsDecrM);
            buf.Write("STAT decr_misses {0}\r\n", stats.MissesDecrM);
            buf.Write("STAT cas_hits {0}\r\n", stats.HitsCasM);
            buf.Write("STAT cas_misses {0}\r\n", stats.MissesCasM);
            buf.Write("STAT cas_badval {0}\r\n", stats.BadvalCasM);
            buf.Write("STAT touch_hits {0}\r\n", stats.HitsTouch);
            buf.Write("STAT touch_misses {0}\r\n", stats.MissesTouch);
            buf.Write("STAT pop_hits {0}\r\n", stats.HitsPop);
            buf.Write("STAT pop_misses {0}\r\n", stats.MissesPop);
            buf.Write("STAT list_collection_hits {0}\r\n", stats.HitsListCollection);
            buf.Write("STAT list_collection_misses {0}\r\n", stats.MissesListCollection);

            buf.Write("STAT limit_maxbytes {0}\r\n", stats.MaxCacheBytes);
            buf.Write("STAT evictions {0}\r\n", stats.EvictedM);
            buf.Write("STAT reclaimed {0}\r\n", stats.Reclaimed);
            // Counts every thread in the process, not only those serving connections.
            buf.Write("STAT threads {0}\r\n", Process.GetCurrentProcess().Threads.Count);

            buf.Write("STAT sync_clients {0}\r\n", stats.SyncConnects);
            buf.Write("STAT watch_clients {0}\r\n", stats.WatchConnects);
        }

        /// <summary>
        /// Writes one line per tuple for each of the three key lists, in the order the statistics
        /// enumerate them, giving the list name and then the tuple's two items. An empty list
        /// writes nothing, so the reply can be END alone.
        /// </summary>
        private void Verbose(System.IO.TextWriter buf)
        {
            foreach (var kv in CacheContext.Statistics.GetMissedKeys)
            {
                buf.Write("STAT_VERBOSE GetMissedKey {0} {1}\r\n", kv.Item1, kv.Item2);
            }

            foreach (var kv in CacheContext.Statistics.DeleteMissedKeys)
            {
                buf.Write("STAT_VERBOSE DeleteMissedKey {0} {1}\r\n", kv.Item1, kv.Item2);
            }

            foreach (var kv in CacheContext.Statistics.DeleteHitKeys)
            {
                buf.Write("STAT_VERBOSE DeleteHitKey {0} {1}\r\n", kv.Item1, kv.Item2);
            }

        }

        public override string ToString()
        {
            return $"[StatsCommand()]";
        }
    }
}
