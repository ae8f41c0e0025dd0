/*
 * Contract with one operation that carries no data and returns nothing. Because the operation is
 * one-way, the caller learns only that the message was sent, not that the service handled it, and
 * no fault can come back.
 */
using PRIVITIA.Welfare.Common.ServiceModel.Security;

using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "PingService"),
     ApplicationAuthorization(AuthorizationKey = "Common"),
     CommonContractExtensions]
    public interface IPing
    {
        [OperationContract(IsOneWay = true)]
        void Ping();
    }
}
