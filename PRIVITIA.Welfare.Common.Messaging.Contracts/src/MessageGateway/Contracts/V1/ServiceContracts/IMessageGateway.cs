/*
 * Declares the version 1 gateway send operation in a synchronous and a task-based form, both
 * reporting errors as MessageServiceFault. Neither contract sets a namespace, so both use the WCF
 * default.
 */
using PRIVITIA.Welfare.Common.MessageGateway.Contracts.V1.FaultContracts;
using System.ServiceModel;
using System.Threading.Tasks;

namespace PRIVITIA.Welfare.Common.MessageGateway.Contracts.V1.ServiceContracts
{
    [ServiceContract]
    public interface IMessageGateway
    {
        [OperationContract]
        [FaultContract(typeof(MessageServiceFault))]
        string SendMessage(string domain, string source, DataContracts.Message message);
    }

    /// <summary>
    /// The Name matches the synchronous contract, so a client can call the same endpoint operation
    /// through a Task.
    /// </summary>
    [ServiceContract(Name = "IMessageGateway")]
    public interface IMessageGatewayAsync
    {
        [OperationContract]
        [FaultContract(typeof(MessageServiceFault))]
        Task<string> SendMessageAsync(string domain, string source, DataContracts.Message message);
    }
}
