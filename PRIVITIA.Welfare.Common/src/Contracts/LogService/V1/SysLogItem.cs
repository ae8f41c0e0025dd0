/*
 * One system log record, the type both sent in ReceiveSysLogItemsRequest.Items and returned in
 * FailedItems. It holds domain, time, level, facility, source, message, optional content with its
 * type, and the assembly, actor, user, host, correlation id and application key involved.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [Serializable, DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class SysLogItem
    {
        /// <summary>
        /// A public field rather than a property, yet still serialized because of DataMember;
        /// nothing initializes it, so it stays null until set.
        /// </summary>
        [DataMember]
        public List<SysLogItemContext> Context;

        [DataMember]
        public int ItemId { get; set; }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string SubDomain { get; set; }

        [DataMember]
        public DateTime LogTime { get; set; }

        [DataMember]
        public SysLogLevel LogLevel { get; set; }

        [DataMember]
        public SysLogFacility Facility { get; set; }

        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public int MessageCount { get; set; }

        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public string ContentType { get; set; }

        [DataMember]
        public string AssemblyName { get; set; }

        [DataMember]
        public string ActiveActor { get; set; }

        [DataMember]
        public string ActiveUser { get; set; }

        [DataMember]
        public string HostName { get; set; }

        [DataMember]
        public string CorrelationId { get; set; }

        [DataMember]
        public string ApplicationKey { get; set; }
    }
}
