/*
 * Identity manager contract with two request-reply operations: one counts identities and one lists
 * them. Both report failures as IdentityManagerFault. The contract has its own authorization key
 * and the CommonContractExtensions attribute.
 */
using PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts;

using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "IdentityManager"),
     ApplicationAuthorization(AuthorizationKey = "PRIVITIA.Welfare.Common.IdentityManager"),
     CommonContractExtensions]
    public interface IIdentityManager
    {
        /// <summary>
        /// Count and listing use separate request and response types, so either can change without
        /// affecting the other.
        /// </summary>
        [OperationContract,
         FaultContract(typeof(IdentityManagerFault))]
        GetIdentityCountResponse GetIdentityCount(GetIdentityCountRequest request);

        [OperationContract,
         FaultContract(typeof(IdentityManagerFault))]
        ListIdentitiesResponse ListIdentities(ListIdentitiesRequest request);
    }
}
