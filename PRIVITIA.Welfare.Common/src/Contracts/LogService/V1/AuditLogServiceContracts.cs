/*
 * Declares the audit log service as three WCF contracts: one archives by age, one takes batches of
 * audit logs together with the calling IP, and one pages, counts and lists filter options. Unlike
 * the API log contracts, none declares a fault contract.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public interface IAuditAdministration
    {
        [OperationContract]
        int Archive(DateTime olderThan);
    }

    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public interface IAuditLog
    {
        [OperationContract]
        void Log(IEnumerable<AuditLog> logs, string callingIp);
    }

    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public interface IAuditReport
    {
        [OperationContract]
        AuditLogList Browse(AuditFilter filter, int offset, int count);

        [OperationContract]
        int BrowseCount(AuditFilter filter);

        [OperationContract]
        AuditFilterOptions GetFilterOptions();
    }

    /// <summary>
    /// Values run 0 to 3; the first three have the same numbers as Log.AuditStatus, which has no
    /// Any.
    /// </summary>
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public enum AuditStatus
    {
        [EnumMember]
        NotApplicable,
        [EnumMember]
        Failed,
        [EnumMember]
        Success,
        [EnumMember]
        Any
    }
}
