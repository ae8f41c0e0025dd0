/*
 * Request message whose body carries two string parts, a domain id and an identity key, held as
 * public fields.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class CreateArtifactRequest
    {
        [MessageBodyMember]
        public string DomainId;
        [MessageBodyMember]
        public string IdentityKey;
    }
}
