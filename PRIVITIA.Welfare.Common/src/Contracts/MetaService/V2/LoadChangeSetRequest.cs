/*
 * Identifies a change set to load by Domain, Key and Culture, each a public serialized field.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V2
{
    [DataContract]
    public class LoadChangeSetRequest
    {
        [DataMember]
        public string Domain;

        [DataMember]
        public string Key;

        [DataMember]
        public string Culture;
    }
}
