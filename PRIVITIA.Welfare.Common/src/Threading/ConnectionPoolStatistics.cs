/*
 * Accumulates pool counters and lets the statistics of several pools be merged into one total
 * through Add.
 */
using System;

namespace PRIVITIA.Welfare.Common.Threading
{
    internal class ConnectionPoolStatistics : IConnectionPoolStatistics
    {
        public int CurrentActiveConnectionCount { get; set; }

        public int CurrentGarbageConnectionCount { get; set; }

        public int CurrentIdleConnectionCount { get; set; }

        public TimeSpan LongestConnectionIdleTime { get; set; }

        public long TotalGarbageConnectionCount { get; set; }

        public long TotalNewConnectionCount { get; set; }

        public long TotalReusedConnectionCount { get; set; }

        /// <summary>
        /// Sums every counter but keeps the larger idle time, because the longest idle time of a
        /// combined set is a maximum, not a total. For example, idle counts 3 and 5 give 8, while
        /// idle times 2s and 7s give 7s. A null argument leaves the totals unchanged.
        /// </summary>
        public void Add(IConnectionPoolStatistics other)
        {
            if (other == null)
            {
                return;
            }

            CurrentActiveConnectionCount += other.CurrentActiveConnectionCount;
            CurrentGarbageConnectionCount += other.CurrentGarbageConnectionCount;
            CurrentIdleConnectionCount += other.CurrentIdleConnectionCount;
            LongestConnectionIdleTime = Max(LongestConnectionIdleTime, other.LongestConnectionIdleTime);
            TotalGarbageConnectionCount += other.TotalGarbageConnectionCount;
            TotalNewConnectionCount += other.TotalNewConnectionCount;
            TotalReusedConnectionCount += other.TotalReusedConnectionCount;
        }

        private static TimeSpan Max(TimeSpan timeSpan1, TimeSpan timeSpan2) => timeSpan1 > timeSpan2 ? timeSpan1 : timeSpan2;
    }
}
