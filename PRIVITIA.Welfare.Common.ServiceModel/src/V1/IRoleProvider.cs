using PRIVITIA.Welfare.Common.ServiceModel.Security;

using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1
{
    /// <summary>Provides roles based on effective dates.</summary>
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "RoleProvider"),
     ApplicationAuthorization(AuthorizationKey = "PRIVITIA.Welfare.Common.RoleProvider"),
     CommonContractExtensions]
    public interface IRoleProvider
    {
        /// <summary>Get roles for an identity.</summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract]
        GetRolesResponse GetRoles(GetRolesRequest request);
    }
}
