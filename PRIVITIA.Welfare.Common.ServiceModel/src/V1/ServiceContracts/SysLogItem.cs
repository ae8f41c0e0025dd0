/*
 * Describes one log entry and its key-value context pairs, both as data contracts in a shared
 * namespace. Only members marked DataMember are serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    /// <summary>
    /// One key-value pair attached to a log entry through its Context list.
    /// </summary>
    [DataContract(Namespace = "PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts")]
    [Serializable()]
    public class SysLogItemContext
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
    
    [DataContract(Namespace = "PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts")]
    [Serializable()]
    public class SysLogItem
    {
        [DataMember]
        public int ItemId { get; set; }
        
        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string SubDomain { get; set; }

        [DataMember]
        public DateTime LogTime { get; set; }

        /// <summary>
        /// Non-nullable, so every item carries a level and a facility, and each falls back to the
        /// enum's zero value when unset.
        /// </summary>
        [DataMember]
        public SysLogLevel LogLevel { get; set; }

        [DataMember]
        public SysLogFacility Facility { get; set; }

        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public string Message { get; set; }
        
        /// <summary>
        /// An int, so it is zero unless assigned.
        /// </summary>
        [DataMember]
        public int MessageCount { get; set; }

        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public string ContentType { get; set; }

        /// <summary>
        /// A public field rather than a property, yet still serialized because it is marked
        /// DataMember. It has no initializer, so it stays null until assigned.
        /// </summary>
        [DataMember]
        public List<SysLogItemContext> Context;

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
    }
}
