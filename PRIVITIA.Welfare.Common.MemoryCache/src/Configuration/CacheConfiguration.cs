/*
 * Holds the cache server's settings with their defaults and is serializable to XML, where sizes
 * are kept in bytes in memory but exposed to XML in kilobytes. Equals and GetHashCode use the same
 * subset of settings so two configurations can be compared by value. A nested helper picks a
 * preferred role name from a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.MemoryCache.Configuration
{
    public class CacheConfiguration
    {
        public const int DefaultMaxLineLength = 32768;

        public const int DefaultMaxCacheTimeSpan = 10800;

        public CacheConfiguration()
        {
            // Defaults: 5 s client retry, 2048 KB per item (2,097,152 bytes), 524288 KB in total
            // (536,870,912 bytes), ports 11211 and 11212, listening on '::'.
            this.ClientRetryIntervalS = 5;
            this.MaxCacheTimeSpan = DefaultMaxCacheTimeSpan;
            this.ItemMaxSizeKb = 2048;
            this.MaxSizeKb = 524288;
            this.MaxLineLength = DefaultMaxLineLength;
            this.ExpireIntervalS = 300;
            this.Listen = "::";
            this.Port = 11211;
            this.StatisticsLevel = CacheConfiguration.StatisticsLevelEnum.Normal;
            this.SyncListen = "::";
            this.SyncPort = 11212;
            this.Networks = new List<NetworkSegment>();
            this.OperationalVirtualDirectory = "/PRIVITIA.Welfare.Common.MemoryCache/WS/V1/OperationalWS";
            this.OperationalPort = 9091;
            this.ConcurrentCache = false;
        }

        public int ClientRetryIntervalS { get; set; }

        public int MaxCacheTimeSpan { get; set; }

        /// <summary>
        /// Not serialized; it is filled through ItemMaxSizeKb when XML is read.
        /// </summary>
        [XmlIgnore]
        public int ItemMaxSizeBytes { get; set; }

        public int ItemMaxSizeKb
        {
            get
            {
                // Rounds down and never reports less than 1: 500 bytes gives 1, and 3000 bytes
                // gives 2.
                return Math.Max(1, ItemMaxSizeBytes / 1024);
            }
            set
            {
                // Multiplies by 1024 in int arithmetic, so any value above 2,097,151 does not fit
                // the byte count.
                ItemMaxSizeBytes = value * 1024;
            }
        }

        [XmlIgnore]
        public int MaxSizeBytes { get; set; }

        public int MaxSizeKb
        {
            get { return Math.Max(1, MaxSizeBytes / 1024); }
            set { MaxSizeBytes = value * 1024; }
        }

        public int MaxLineLength { get; set; }

        public int ExpireIntervalS { get; set; }

        public string OperationalVirtualDirectory { get; set; }

        public string Listen { get; set; }

        public int Port { get; set; }

        public int OperationalPort { get; set; }

        public StatisticsLevelEnum StatisticsLevel { get; set; }

        public string SyncListen { get; set; }

        public int SyncPort { get; set; }

        [XmlArray("Networks")]
        [XmlArrayItem("Network", typeof(NetworkSegment))]
        public List<NetworkSegment> Networks { get; set; }

        /// <summary>
        /// TimeSpan.MinValue marks the value as not computed yet.
        /// </summary>
        private TimeSpan _clientRetryInterval = TimeSpan.MinValue;

        public TimeSpan ClientRetryInterval
        {
            get
            {
                // Computed once, on first read, from ClientRetryIntervalS; e.g. 5 gives 00:00:05.
                // Changing ClientRetryIntervalS afterwards does not change the cached value.
                if (_clientRetryInterval == TimeSpan.MinValue)
                {
                    _clientRetryInterval = new TimeSpan(0, 0, this.ClientRetryIntervalS);
                }
                return _clientRetryInterval;
            }
        }

        public override bool Equals(object obj)
        {
            CacheConfiguration cacheConfiguration = obj as CacheConfiguration;
            if (cacheConfiguration == null)
            {
                return false;
            }
            // Only these settings take part; MaxLineLength, StatisticsLevel and the operational
            // and cache-time settings do not. Sizes compare in kilobytes, so limits of 2048 and
            // 2049 bytes count as equal.
            bool result = this.ClientRetryIntervalS == cacheConfiguration.ClientRetryIntervalS && this.ItemMaxSizeKb == cacheConfiguration.ItemMaxSizeKb && this.MaxSizeKb == cacheConfiguration.MaxSizeKb && this.ExpireIntervalS == cacheConfiguration.ExpireIntervalS && this.Listen == cacheConfiguration.Listen && this.Port == cacheConfiguration.Port && this.SyncListen == cacheConfiguration.SyncListen && this.SyncPort == cacheConfiguration.SyncPort && this.ConcurrentCache == cacheConfiguration.ConcurrentCache && this.Networks.Count == cacheConfiguration.Networks.Count;
            // Segments compare in order, so the same networks listed in another order are unequal.
            for (int i = 0; i < this.Networks.Count; i++)
            {
                result = (result && this.Networks[i].Equals(cacheConfiguration.Networks[i]));
            }
            return result;
        }

        public bool ConcurrentCache { get; set; }

        public override int GetHashCode()
        {
            // Sums hashes of the same fields Equals compares; the network sum ignores order, which
            // still lets equal configurations hash alike.
            return this.ClientRetryIntervalS.GetHashCode() + this.ItemMaxSizeKb.GetHashCode() + this.MaxSizeKb + this.ExpireIntervalS + (this.Listen ?? "").GetHashCode() + this.Port.GetHashCode() + (this.SyncListen ?? "").GetHashCode() + this.SyncPort.GetHashCode() + this.Networks.Sum((NetworkSegment network) => network.GetHashCode()) + this.ConcurrentCache.GetHashCode();
        }

        public enum StatisticsLevelEnum
        {
            Normal,
            Verbose
        }

        public class RolePrioritization
        {
            /// <summary>
            /// Returns the highest-priority known role present in roles; if none is known, the
            /// first role given; null for null or empty input. Example: {Compute, Public} gives
            /// Public.
            /// </summary>
            public static string GetPrioritizedRole(IEnumerable<string> roles)
            {
                if (roles == null)
                {
                    return null;
                }
                return (from role in RolePrioritization.RolePriority
                        where roles.Contains(role)
                        select role).DefaultIfEmpty(roles.FirstOrDefault<string>()).First<string>();
            }

            /// <summary>
            /// Earlier entries take priority.
            /// </summary>
            private static readonly string[] RolePriority = new string[]
            {
                "PaaS",
                "Private",
                "Public",
                "Intranet",
                "Compute"
            };
        }
    }
}
