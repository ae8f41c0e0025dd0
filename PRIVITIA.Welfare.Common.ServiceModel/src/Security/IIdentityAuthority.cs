using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
    /// <summary>The Identity Authority for token-based / OAUTH2 authentications.</summary>
    [ServiceContract]
    public interface IIdentityAuthority
    {
        /// <summary>Authenticate.</summary>
        /// <param name="message"></param>
        /// <returns></returns>
        [OperationContract,FaultContract(typeof(IdentityAuthorityFault))]
        AuthenticationResponse Authenticate(AuthenticationMessage message);

        /// <summary>Change password.</summary>
        /// <param name="message"></param>
        /// <returns></returns>
        [OperationContract,FaultContract(typeof(IdentityAuthorityFault))]
        ChangePasswordResponse ChangePassword(ChangePasswordMessage message);
    }
}
