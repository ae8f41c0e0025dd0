/*
 * Declares the V4 send operation with the same shape as V3: the V3 message type, the same
 * namespace and MessageServiceFault. The async interface again takes the contract name
 * IMessageGateway, so a Task-based client reaches the same operation.
 */
using PRIVITIA.Welfare.Common.Messaging.Contracts.DataContracts.V3;
using PRIVITIA.Welfare.Common.MessageGateway.Contracts.V1.FaultContracts;
using System.ServiceModel;
using System.Threading.Tasks;

namespace PRIVITIA.Welfare.Common.Messaging.Contracts.ServiceContracts.V4
{
    [ServiceContract(Namespace = "http://messaging.example/")]
    public interface IMessageGateway
    {
        [OperationContract]
        [FaultContract(typeof(MessageServiceFault))]
        string SendMessage(string domain, string source, Message message);
    }

    [ServiceContract(Namespace = "http://messaging.example/", Name = "IMessageGateway")]
    public interface IMessageGatewayAsync
    {
        [OperationContract]
        [FaultContract(typeof(MessageServiceFault))]
        Task<string> SendMessageAsync(string domain, string source, Message message);
    }
}
