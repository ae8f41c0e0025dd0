/*
 * Defines the version 1 message payload for WCF data contract serialization, with attachments
 * carried as jagged string arrays rather than typed objects.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.MessageGateway.Contracts.V1.DataContracts
{
    [DataContract]
    public class Message
    {
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string[] Recipients { get; set; }

        [DataMember]
        public string RecipientsActor { get; set; }

        [DataMember]
        public string Sender { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public string Encoding { get; set; }

        /// <summary>
        /// DataContractMapper reads each inner array as name at index 0 and data at index 1, and
        /// ignores any further elements.
        /// </summary>
        [DataMember]
        public string[][] Attachments { get; set; }
    }
}
