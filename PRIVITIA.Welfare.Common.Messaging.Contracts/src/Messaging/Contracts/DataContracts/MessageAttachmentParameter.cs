/*
 * Defines one key and value string pair for an attachment's Parameters array.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Messaging.Contracts.DataContracts
{
    [DataContract]
    public class MessageAttachmentParameter
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
