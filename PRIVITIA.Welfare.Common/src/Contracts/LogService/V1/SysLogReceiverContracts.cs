/*
 * Declares the WCF receiver that takes syslog items in one request message, and the facility and
 * level enums of this contract namespace.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public interface ISysLogReceiver
    {
        [OperationContract]
        ReceiveSysLogItemsResponse Receive(ReceiveSysLogItemsRequest request);
    }

    /// <summary>
    /// Security is 2 here but 1 in the Diagnostics.Client SysLogFacility, so map between the two by
    /// name, not by casting.
    /// </summary>
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    [Serializable]
    public enum SysLogFacility
    {
        [EnumMember] Application = 0,
        [EnumMember] System = 1,
        [EnumMember] Security = 2,
        [EnumMember] Integration = 3,
        [EnumMember] Diagnostics = 4,
        [EnumMember] Billing = 5
    }

    /// <summary>
    /// Levels run from 0, the most severe, to 7, the least, so a filter of level &lt;= Warning
    /// keeps Emergency, Alert, Critical, Error and Warning.
    /// </summary>
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    [Serializable]
    public enum SysLogLevel
    {
        [EnumMember] Emergency = 0,
        [EnumMember] Alert = 1,
        [EnumMember] Critical = 2,
        [EnumMember] Error = 3,
        [EnumMember] Warning = 4,
        [EnumMember] Notice = 5,
        [EnumMember] Information = 6,
        [EnumMember] Debug = 7
    }
}
