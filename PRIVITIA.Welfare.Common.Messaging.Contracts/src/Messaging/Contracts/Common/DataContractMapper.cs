/*
 * Converts a V1 gateway message into the V3 message contract. Scalar fields are assigned one to
 * one, so the Recipients array is shared rather than copied, while attachments are rebuilt from
 * string arrays into MessageAttachment objects. Only static methods are used, so no state is held.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.Common.Messaging.Contracts.Common
{
    public class DataContractMapper
    {
        /// <summary>
        /// Maps the message to the v3 data contract data structure.
        /// </summary>
        /// <param name="message">The message.</param>
        public static DataContracts.V3.Message GetV3Message(MessageGateway.Contracts.V1.DataContracts.Message message)
        {
            // A null message throws NullReferenceException here, because its members are read
            // without a check.
            return new DataContracts.V3.Message
            {
                Encoding = message.Encoding,
                Recipients = message.Recipients,
                RecipientsActor = message.RecipientsActor,
                Sender = message.Sender,
                Subject = message.Subject,
                Text = message.Text,
                Type = message.Type,
                Attachments = Map(message.Attachments)
            };
        }

        /// <summary>
        /// Maps the specified message attachments.
        /// </summary>
        /// <param name="messageAttachments">The message attachments.</param>
        private static DataContracts.MessageAttachment[] Map(IEnumerable<string[]> messageAttachments)
        {
            // A null attachment list yields an empty array, not null. Each inner array needs at
            // least two elements, or indexing throws; a null inner array throws too. For example
            // {"a.txt", d} becomes Name "a.txt", Base64Data d, and Parameters stays null.
            return messageAttachments?.Select(messageAttachment => new DataContracts.MessageAttachment
            {
                Name = messageAttachment[0],
                Base64Data = messageAttachment[1],
            }).ToArray() ?? new DataContracts.MessageAttachment[0];
        }
    }
}
