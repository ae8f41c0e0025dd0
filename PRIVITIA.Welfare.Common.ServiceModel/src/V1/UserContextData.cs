/*
 * Carries a caller's context as eleven string data members: domain, UI culture, artifact, trusted
 * identity and actor, session, person id and name, client context name, additional info and role.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1
{
    /// <summary>
    /// No namespace is given, so the data contract serializer derives one from the CLR namespace.
    /// Setting one later would change the wire format.
    /// </summary>
    [DataContract]
    public class UserContextData
    {
        [DataMember]
        public string DomainId { get; set; }

        [DataMember]
        public string UICulture { get; set; }

        [DataMember]
        public string Artifact { get; set; }

        [DataMember]
        public string TrustedIdentity { get; set; }

        [DataMember]
        public string TrustedActor { get; set; }

        [DataMember]
        public string ApplicationSessionId { get; set; }

        [DataMember]
        public string PersonId { get; set; }

        [DataMember]
        public string PersonName { get; set; }

        [DataMember]
        public string ClientContextName { get; set; }

        [DataMember]
        public string AdditionalInfo { get; set; }

        [DataMember]
        public string UserRole { get; set; }
    }
}
