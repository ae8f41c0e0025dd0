/*
 * Data carriers for one outgoing message and its attachments. The client send methods fill them in
 * and pass them to the gateway agent.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Messaging
{
    public class Message
    {
        /// <summary>
        /// Wraps the single recipient in a one-element array. A null recipient therefore gives an
        /// array holding one null, not an empty array.
        /// </summary>
        public Message(string type, string recipient, string subject, List<MessageAttachment> attachments, string text) : this(type, new string[] { recipient }, subject, attachments, text) { }
        public Message(string type, string[] recipients, string subject, List<MessageAttachment> attachments, string text)
        {
            Type = type;
            Recipients = recipients;
            Subject = subject;
            Attachments = attachments;
            Text = text;
        }

        /// <summary>
        /// The only constructor that sets Sender; the other two leave it null.
        /// </summary>
        public Message(string type, string[] recipients, string subject, List<MessageAttachment> attachments, string text, string sender)
            : this(type, recipients, subject, attachments, text)
        {
            Sender = sender;
        }

        /// <summary>
        /// No constructor sets Id.
        /// </summary>
        public string Id { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// For email, entries come in the order to, cc, bcc, with cc and bcc addresses prefixed
        /// "CC:" and "BCC:".
        /// </summary>
        public string[] Recipients { get; set; }
        public string Sender { get; set; }
        public string Subject { get; set; }
        public List<MessageAttachment> Attachments { get; set; }
        public string Text { get; set; }
    }

    public class MessageAttachment
    {
        public string Name { get; set; }
        public byte[] Data { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
        public MessageAttachment()
        {
            // Parameters starts empty so callers can add entries without a null check, while Name
            // and Data start null.
            Parameters = new Dictionary<string, string>();
        }
    }
}
