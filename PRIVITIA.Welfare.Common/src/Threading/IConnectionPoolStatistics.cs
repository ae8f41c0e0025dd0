/*
 * A snapshot of pool counters. Current counts are int, while Total counts are long, which gives
 * the running totals a 64-bit range. IConnectionPoolManagement.ResetStatistics exists alongside
 * these counters.
 */
namespace PRIVITIA.Welfare.Common.Threading
{
    using System;

    public interface IConnectionPoolStatistics
    {
        int CurrentActiveConnectionCount { get; }
        int CurrentGarbageConnectionCount { get; }
        int CurrentIdleConnectionCount { get; }
        TimeSpan LongestConnectionIdleTime { get; }
        long TotalGarbageConnectionCount { get; }
        long TotalNewConnectionCount { get; }
        long TotalReusedConnectionCount { get; }
    }
}
