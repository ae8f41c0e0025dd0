/*
 * Defines a typed attachment with a name, a data string and optional parameters;
 * DataContractMapper never sets Parameters.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Messaging.Contracts.DataContracts
{
    [DataContract]
    public class MessageAttachment
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Base64Data { get; set; }

        [DataMember]
        public MessageAttachmentParameter[] Parameters { get; set; }
    }
}
