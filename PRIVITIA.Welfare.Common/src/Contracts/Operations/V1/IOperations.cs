/*
 * Declares a WCF operations contract whose one call resets the meta service for a domain id and
 * returns an int.
 */
using System.ServiceModel;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;

namespace PRIVITIA.Welfare.Common.Contracts.Operations.V1
{
    [ServiceContract(Namespace="PRIVITIA.Welfare.Common.Contracts.Operations.V1")]
    public interface IOperations
    {
        [OperationContract]
        int ResetMetaService(string domainId);
    }
}
