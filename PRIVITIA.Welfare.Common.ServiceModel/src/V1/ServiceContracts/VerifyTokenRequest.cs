/*
 * Common body of the token verification requests: client id, domain id and scope, as public fields
 * serialized as message body members.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class VerifyTokenRequest
    {
        [MessageBodyMember]
        public string ClientId;
        
        [MessageBodyMember]
        public string DomainId;

        [MessageBodyMember]
        public string Scope;
    }
}
