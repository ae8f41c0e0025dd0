/*
 * Holds four plain string arrays (log levels, hosts, sources and application keys), unlike
 * SysLogFilter, which uses the SysLogLevel enum for its level.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [Serializable, DataContract]
    public class SearchCriterias
    {
        [DataMember]
        public string[] LogLevels { get; set; }

        [DataMember]
        public string[] Hosts { get; set; }

        [DataMember]
        public string[] Sources { get; set; }

        [DataMember]
        public string[] ApplicationKeys { get; set; }
    }
}
