/*
 * Reply of ITokenManager.VerifyAccessToken; an unset Verified is false.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class TokenManagerVerifyAccessTokenResponse
    {
        [MessageBodyMember]
        public bool Verified { get; set; }
    }
}
