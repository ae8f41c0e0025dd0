/*
 * Reply that lists identities as a single list in the message body. Each identity is a V1 data
 * contract with a domain id, a key and a string property map.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [DataContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1")]
    public class IdentityProviderIdentity
    {
        [DataMember]
        public string DomainId { get; set; }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Gives new instances an empty Properties map. The data contract serializer does not run
        /// constructors, so a deserialized identity whose properties element is absent can still
        /// have null Properties.
        /// </summary>
        public IdentityProviderIdentity()
        {
            Properties = new Dictionary<string, string>();
        }
    } 
    
    [MessageContract]
    public class ListIdentitiesResponse
    {
        [MessageBodyMember]
        public List<IdentityProviderIdentity> Identities { get; set;}   
    }
}
