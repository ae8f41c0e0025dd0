/*
 * Response of ITokenService.CreateRefreshToken, carrying the created refresh token as a string.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class CreateRefreshTokenResponse
    {
        [MessageBodyMember]
        public string RefreshToken;
    }
}
