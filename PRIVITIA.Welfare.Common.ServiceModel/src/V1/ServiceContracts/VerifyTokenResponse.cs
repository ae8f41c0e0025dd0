/*
 * Base verification reply. It holds a V1 Token, which carries properties, an identity key and
 * roles.
 */
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class VerifyTokenResponse
    {
        [MessageBodyMember]
        public Token Token;
    }
}
