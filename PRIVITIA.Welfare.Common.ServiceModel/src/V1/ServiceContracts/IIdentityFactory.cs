/*
 * Two versions of the identity factory contract. The second inherits every operation of the first
 * and adds an existence check under its own contract name. Both carry the same authorization key
 * and the CommonContractExtensions attribute.
 */
using PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts;

using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "IdentityFactory"),
     ApplicationAuthorization(AuthorizationKey = "PRIVITIA.Welfare.Common.IdentityFactory"),
     CommonContractExtensions]
    public interface IIdentityFactory
    {
        /// <summary>
        /// Failures reach clients as FaultException&lt;IdentityFactoryFault&gt;.
        /// </summary>
        [OperationContract,
         FaultContract(typeof(IdentityFactoryFault))]
        CreateIdentityResponse CreateIdentity(CreateIdentityRequest request);

        [OperationContract,
         FaultContract(typeof(IdentityFactoryFault))]
        CreatePrincipalResponse CreatePrincipal(CreatePrincipalRequest request);

        /// <summary>
        /// A one-way call sends no reply and no fault, so the client cannot learn the outcome; for
        /// that reason the operation declares no fault contract.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RemoveIdentity(RemoveIdentityRequest request);
    }

    /// <summary>
    /// A separate Name gives this version its own contract identity, distinct from IdentityFactory.
    /// </summary>
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "IdentityFactory2"),
     ApplicationAuthorization(AuthorizationKey = "PRIVITIA.Welfare.Common.IdentityFactory"),
     CommonContractExtensions]
    public interface IIdentityFactory2 : IIdentityFactory
    {
        /// <summary>
        /// Returns an ExistsIdentityResponse and reports failures through the same fault type as
        /// the inherited operations.
        /// </summary>
        [OperationContract, FaultContract(typeof(IdentityFactoryFault))]
        ExistsIdentityResponse ExistsIdentity(ExistsIdentityRequest request);
    }
}
