/*
 * Log writing contract, plus facility and severity enumerations declared as data contracts in the
 * V1 namespace.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [ServiceContract]
    public interface ISysLog
    {
        /// <summary>
        /// Request-reply: each call waits for a LogResponse.
        /// </summary>
        [OperationContract]
        LogResponse WriteLogItems(LogRequest request);
    }

    /// <summary>
    /// Facility members take the implicit values 0 (Application) to 5 (Billing). The explicit
    /// namespace keeps this enum apart from the V2 enum of the same name.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts")]
    public enum SysLogFacility
    {
        [EnumMember]
        Application,
        [EnumMember]
        System,
        [EnumMember]
        Security,
        [EnumMember]
        Integration,
        [EnumMember]
        Diagnostics,
        [EnumMember]
        Billing
    }

    /// <summary>
    /// Members take the implicit values 0 (Emergency) to 7 (Debug). The DataContractSerializer
    /// writes enum values by member name, so reordering the members changes their numeric values in
    /// process but not their form on the wire.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts")]
    public enum SysLogLevel
    {
        [EnumMember]
        Emergency,
        [EnumMember]
        Alert,
        [EnumMember]
        Critical,
        [EnumMember]
        Error,
        [EnumMember]
        Warning,
        [EnumMember]
        Notice,
        [EnumMember]
        Information,
        [EnumMember]
        Debug
    }
}
