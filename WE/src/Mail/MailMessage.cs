/*
 * Data contract carrying a mail's sender, receiver, subject and body as plain strings.
 */
using System.Runtime.Serialization;

namespace WE.Mail
{
    [DataContract]
    public class MailMessage
    {
        [DataMember]
        public string MailSender { get; set; }
        [DataMember]
        public string MailReceiver { get; set; }
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public string Body { get; set; }
    }
}
