/*
 * Request body with a domain id, an identity key, a URI and an integer Number, each sent as its
 * own body part.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract()]
    public class CreateArtifactsRequest
    {
        [MessageBodyMember]
        public string DomainId;
        [MessageBodyMember]
        public string IdentityKey;
        [MessageBodyMember]
        public string Uri;
        [MessageBodyMember]
        public int Number;
    }
}
