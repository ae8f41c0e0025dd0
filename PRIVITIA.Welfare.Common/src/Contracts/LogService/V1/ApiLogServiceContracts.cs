/*
 * Splits the API log service into three WCF contracts: IApiLog writes batches of entries,
 * IApiLogAdministration archives and deletes by age, and IApiLogBrowser pages, counts and reads
 * entries. Every operation in the three declares LogFault as its fault, and two small enums mark
 * an entry's source side and outcome.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public interface IApiLog
    {
        /// <summary>
        /// Declaring LogFault lets a client catch FaultException&lt;LogFault&gt; with its details
        /// instead of an untyped fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(LogFault))]
        void Write(IEnumerable<ApiLogEntry> logEntries);
    }

    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public interface IApiLogAdministration
    {
        [OperationContract]
        [FaultContract(typeof(LogFault))]
        int Archive(DateTime olderThan);

        [OperationContract]
        [FaultContract(typeof(LogFault))]
        int Delete(DateTime olderThan);

        [OperationContract]
        [FaultContract(typeof(LogFault))]
        int DeleteArchive(DateTime olderThan);
    }

    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public interface IApiLogBrowser
    {
        /// <summary>
        /// Browse pages by offset and count; with offset as the entries skipped, the third page of
        /// 50 is offset 100, count 50, and BrowseCount with the same filter gives the total.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(LogFault))]
        ApiLogBrowseResult Browse(ApiLogFilter filter, bool includeProperties, int offset, int count);

        [OperationContract]
        [FaultContract(typeof(LogFault))]
        int BrowseCount(ApiLogFilter filter);

        [OperationContract]
        [FaultContract(typeof(LogFault))]
        ApiLogEntry GetById(int id);

        [OperationContract]
        [FaultContract(typeof(LogFault))]
        ApiLogFilterOptions GetFilterOptions();
    }

    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public enum ApiLogEntrySource
    {
        [EnumMember]
        Consumer,
        [EnumMember]
        Provider
    }

    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.LogService/V1")]
    public enum ApiLogEntryStatus
    {
        [EnumMember]
        Ok,
        [EnumMember]
        Error
    }
}
