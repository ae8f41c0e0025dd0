/*
 * Declares device registration as a void operation. It is not marked one-way, so the call still
 * waits for a reply.
 */
using PRIVITIA.Welfare.Common.Messaging.Contracts.DataContracts.V3;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.Messaging.Contracts.ServiceContracts.V3
{
    [ServiceContract(Namespace = "http://messaging.example/")]
    public interface IDeviceRegistry
    {
        [OperationContract]
        void Register(RegisterDeviceRequest request);
    }
}
