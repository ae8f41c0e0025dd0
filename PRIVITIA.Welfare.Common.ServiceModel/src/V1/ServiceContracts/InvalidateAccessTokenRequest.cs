/*
 * Request body naming an access token identifier and its domain id.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class InvalidateAccessTokenRequest
    {
        [MessageBodyMember]
        public string Identifier { get; set; }

        [MessageBodyMember]
        public string DomainId { get; set; }
        
    }
}
