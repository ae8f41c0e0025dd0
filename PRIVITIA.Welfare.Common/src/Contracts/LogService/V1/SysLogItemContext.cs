/*
 * A key/value string pair for SysLogItem.Context, with the same shape as AuditContext and
 * ApiLogEntryProperty.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [Serializable, DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public class SysLogItemContext
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
