/*
 * Repeats the V1 send operation under an explicit service namespace while still taking the V1
 * message payload. The synchronous and async interfaces share the contract name and namespace, so
 * both describe one operation on the wire.
 */
using PRIVITIA.Welfare.Common.MessageGateway.Contracts.V1.FaultContracts;
using System.ServiceModel;
using System.Threading.Tasks;

namespace PRIVITIA.Welfare.Common.MessageGateway.Contracts.V2.ServiceContracts
{
    /// <summary>
    /// This literal equals Constants.MessageGatewayServiceNamespace but is written out rather than
    /// referenced.
    /// </summary>
    [ServiceContract(Namespace = "http://messaging.example/")]
    public interface IMessageGateway
    {
        [OperationContract]
        [FaultContract(typeof(MessageServiceFault))]
        string SendMessage(string domain, string source, V1.DataContracts.Message message);
    }

    [ServiceContract(Namespace = "http://messaging.example/", Name = "IMessageGateway")]
    public interface IMessageGatewayAsync
    {
        [OperationContract]
        [FaultContract(typeof(MessageServiceFault))]
        Task<string> SendMessageAsync(string domain, string source, V1.DataContracts.Message message);
    }
}
