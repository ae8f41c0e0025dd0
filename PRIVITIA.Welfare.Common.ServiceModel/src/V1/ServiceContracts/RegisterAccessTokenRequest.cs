/*
 * Request body for ITokenManager.RegisterAccessToken. It carries the token string with its client
 * id, domain id, string properties and unit information. The properties use the same dictionary
 * shape as CreateTokenRequest.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class RegisterAccessTokenRequest
    {
        [MessageBodyMember]
        public string AccessToken { get; set; }

        [MessageBodyMember]
        public string ClientId { get; set; }

        [MessageBodyMember]
        public string DomainId { get; set; }

        [MessageBodyMember]
        public Dictionary<string,string> Properties { get; set; }

        [MessageBodyMember]
        public string UnitInformation { get; set; }
    }
}
