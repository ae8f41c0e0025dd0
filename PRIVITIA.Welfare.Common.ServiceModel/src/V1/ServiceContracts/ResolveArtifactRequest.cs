/*
 * Request body that pairs a domain id with an artifact string, both as separate body parts.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract()]
    public class ResolveArtifactRequest
    {
        [MessageBodyMember]
        public string DomainId;
        [MessageBodyMember]
        public string Artifact;
    }
}
