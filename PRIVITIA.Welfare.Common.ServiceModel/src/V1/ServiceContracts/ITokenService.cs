/*
 * Two token contracts share the contract name TokenService in one namespace. ITokenManager
 * registers and verifies access tokens. ITokenService creates and verifies access and refresh
 * tokens. Both VerifyAccessToken operations take the same request type, but the manager's returns
 * only a flag, while the service's returns token data. Every operation declares TokenServiceFault.
 */
using PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts;

using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    /// <summary>
    /// Unlike ITokenService, this contract carries no ApplicationAuthorization key.
    /// </summary>
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "TokenService")]
    public interface ITokenManager
    {
        /// <summary>
        /// The operation is void but not one-way, so the caller waits for completion and can
        /// receive a TokenServiceFault.
        /// </summary>
        [OperationContract, FaultContract(typeof(TokenServiceFault))]
        void RegisterAccessToken(RegisterAccessTokenRequest request);

        /// <summary>
        /// Replies with a Verified flag and no token contents.
        /// </summary>
        [OperationContract, FaultContract(typeof(TokenServiceFault))]
        TokenManagerVerifyAccessTokenResponse VerifyAccessToken(VerifyAccessTokenRequest request);
    }

    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "TokenService"),
     ApplicationAuthorization(AuthorizationKey = "PRIVITIA.Welfare.Common.TokenService")]
    public interface ITokenService
    {
        [OperationContract, FaultContract(typeof(TokenServiceFault))]
        CreateAccessTokenResponse CreateAccessToken(CreateAccessTokenRequest request);

        [OperationContract, FaultContract(typeof(TokenServiceFault))]
        CreateRefreshTokenResponse CreateRefreshToken(CreateRefreshTokenRequest request);

        /// <summary>
        /// The response inherits a Token from VerifyTokenResponse.
        /// </summary>
        [OperationContract, FaultContract(typeof(TokenServiceFault))]
        VerifyAccessTokenResponse VerifyAccessToken(VerifyAccessTokenRequest request);

        [OperationContract, FaultContract(typeof(TokenServiceFault))]
        VerifyRefreshTokenResponse VerifyRefreshToken(VerifyRefreshTokenRequest request);
    }
}
