using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common.Messaging.ServiceAgents;
using PRIVITIA.Welfare.Common.Messaging.Contracts;

namespace PRIVITIA.Welfare.Common.Messaging
{
    public abstract class MessageClientBase : IMessageClient, IMessageClientAsync
    {
        private readonly bool _publicEndpoint = true;
        private readonly SubSystem _subSystem;

        public ExecutionContext ExecutionContext { get; private set; }

        public string Source { get; private set; }

        protected MessageClientBase(ExecutionContext context, string source, bool publicEndpoint, SubSystem subSystem)
        {
            ExecutionContext = context;
            Source = source;
            _publicEndpoint = publicEndpoint;
            _subSystem = subSystem;
        }

        protected MessageClientBase(ExecutionContext context, string source, bool publicEndpoint)
        {
            ExecutionContext = context;
            Source = source;
            _publicEndpoint = publicEndpoint;
            _subSystem = SubSystem.Welfare;
        }

        public bool IsEnabled()
        {
            var mga = new MessageGatewayAgent(ExecutionContext, _publicEndpoint, _subSystem);
            return mga.IsEnabled();
        }

        #region Send

        #region SMS

        /// <summary>
        /// Send an SMS to a receiver.
        /// </summary>
        /// <param name="to">Phone number of receiver.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendSms(string to, string text)
        {
            return SendSms(null, to, text);
        }

        /// <summary>
        /// Send an SMS to a receiver.
        /// </summary>
        /// <param name="from">The name displayed as the receiver's sender. Max 11 characters.</param>
        /// <param name="to">Phone number of receiver.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendSms(string from, string to, string text)
        {
            return SendSms(from, new List<string> { to }, text);
        }

        /// <summary>
        /// Send an SMS to receivers.
        /// </summary>
        /// <param name="to">Phone numbers of receivers.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendSms(List<string> to, string text)
        {
            return SendSms(null, to, text);
        }

        /// <summary>
        /// Send an SMS to receivers.
        /// </summary>
        /// <param name="from">The name displayed as the receiver's sender. Max 11 characters.</param>
        /// <param name="to">Phone numbers of receivers.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendSms(string from, List<string> to, string text)
        {
            if (from != null && from.Length > 11)
                throw new Exception("Parameter \"from\" can't be longer than 11 characters.");

            var message = new Message("SMS", to.ToArray(), null, null, text, from);
            return Send(message);
        }

        /// <summary>
        /// Send an SMS to a receiver asynchronously.
        /// </summary>
        /// <param name="to">Phone number of receiver.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendSmsAsync(string to, string text)
        {
            return SendSmsAsync(null, to, text);
        }

        /// <summary>
        /// Send an SMS to a receiver asynchronously.
        /// </summary>
        /// <param name="from">The name displayed as the receiver's sender. Max 11 characters.</param>
        /// <param name="to">Phone number of receiver.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendSmsAsync(string from, string to, string text)
        {
            return SendSmsAsync(from, new List<string> { to }, text);
        }

        /// <summary>
        /// Send an SMS to receivers asynchronously.
        /// </summary>
        /// <param name="to">Phone numbers of receivers.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendSmsAsync(List<string> to, string text)
        {
            return SendSmsAsync(null, to, text);
        }

        /// <summary>
        /// Send an SMS to receivers asynchronously.
        /// </summary>
        /// <param name="from">The name displayed as the receiver's sender.Max 11 characters.</param>
        /// <param name="to">Phone numbers of receivers.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendSmsAsync(string from, List<string> to, string text)
        {
            if (from != null && from.Length > 11)
                throw new Exception("Parameter \"from\" can't be longer than 11 characters.");

            var message = new Message("SMS", to.ToArray(), null, null, text, from);
            return SendAsync(message);
        }
        #endregion

        #region Email

        /// <summary>
        /// Send an Email to a receiver.
        /// </summary>
        /// <param name="from">The address displayed as the receiver's sender.</param>
        /// <param name="to">The email adress of the receiver.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendEmail(string from, string to, string subject, string text)
        {
            return SendEmail(from, new List<string> { to }, null, null, subject, text, null);
        }

        /// <summary>
        /// Send an Email to a receiver.
        /// </summary>
        /// <param name="from">The address displayed as the receiver's sender.</param>
        /// <param name="to">The email adress of the receiver.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Email attachments.</param>
        /// <returns>Message id.</returns>
        public string SendEmail(string from, string to, string subject, string text, List<MessageAttachment> attachments)
        {
            return SendEmail(from, new List<string> { to }, null, null, subject, text, attachments);
        }

        /// <summary>
        /// Send an Email to receivers.
        /// </summary>
        /// <param name="from">The address displayed as the receivers' sender.</param>
        /// <param name="to">The email adresses of the receivers.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendEmail(string from, List<string> to, string subject, string text)
        {
            return SendEmail(from, to, null, null, subject, text, null);
        }

        /// <summary>
        /// Send an Email to receivers.
        /// </summary>
        /// <param name="from">The address displayed as the receivers' sender.</param>
        /// <param name="to">The email adresses of the receivers.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Email attachments.</param>
        /// <returns>Message id.</returns>
        public string SendEmail(string from, List<string> to, string subject, string text, List<MessageAttachment> attachments)
        {
            return SendEmail(from, to, null, null, subject, text, attachments);
        }

        /// <summary>
        /// Send an Email to receivers.
        /// </summary>
        /// <param name="from">The address displayed as the receivers' sender.</param>
        /// <param name="to">The email adresses of the receivers.</param>
        /// <param name="cc">The carbon copy (CC) adresses of the receivers.</param>
        /// <param name="bcc">The blind carbon copy (BCC) adresses of the receivers.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendEmail(string from, List<string> to, List<string> cc, List<string> bcc, string subject, string text)
        {
            return SendEmail(from, to, cc, bcc, subject, text, null);
        }

        /// <summary>
        /// Send an Email to receivers.
        /// </summary>
        /// <param name="from">The address displayed as the receivers' sender.</param>
        /// <param name="to">The email adresses of the receivers.</param>
        /// <param name="cc">The carbon copy (CC) adresses of the receivers.</param>
        /// <param name="bcc">The blind carbon copy (BCC) adresses of the receivers.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Email attachments.</param>
        /// <returns>Message id</returns>
        public string SendEmail(string from, List<string> to, List<string> cc, List<string> bcc, string subject, string text, List<MessageAttachment> attachments)
        {
            List<string> all = new List<string>();
            if (to != null)
                all.AddRange(to);
            if (cc != null)
                all.AddRange(cc.Select(a => "CC:" + a));
            if (bcc != null)
                all.AddRange(bcc.Select(a => "BCC:" + a));
            var message = new Message("EMAIL", all.ToArray(), subject, attachments, text, from);
            return Send(message);
        }


        /// <summary>
        /// Send an Email to a receiver asynchronously.
        /// </summary>
        /// <param name="from">The address displayed as the receiver's sender.</param>
        /// <param name="to">The email adress of the receiver.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendEmailAsync(string from, string to, string subject, string text)
        {
            return SendEmailAsync(from, new List<string> { to }, null, null, subject, text, null);
        }

        /// <summary>
        /// Send an Email to a receiver asynchronously.
        /// </summary>
        /// <param name="from">The address displayed as the receiver's sender.</param>
        /// <param name="to">The email adress of the receiver.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Email attachments.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendEmailAsync(string from, string to, string subject, string text, List<MessageAttachment> attachments)
        {
            return SendEmailAsync(from, new List<string> { to }, null, null, subject, text, attachments);
        }

        /// <summary>
        /// Send an Email to receivers asynchronously.
        /// </summary>
        /// <param name="from">The address displayed as the receivers' sender.</param>
        /// <param name="to">The email adresses of the receivers.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendEmailAsync(string from, List<string> to, string subject, string text)
        {
            return SendEmailAsync(from, to, null, null, subject, text, null);
        }


        /// <summary>
        /// Send an Email to receivers asynchronously.
        /// </summary>
        /// <param name="from">The address displayed as the receivers' sender.</param>
        /// <param name="to">The email adresses of the receivers.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Email attachments.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendEmailAsync(string from, List<string> to, string subject, string text, List<MessageAttachment> attachments)
        {
            return SendEmailAsync(from, to, null, null, subject, text, attachments);
        }

        /// <summary>
        /// Send an Email to receivers asynchronously.
        /// </summary>
        /// <param name="from">The address displayed as the receivers' sender.</param>
        /// <param name="to">The email adresses of the receivers.</param>
        /// <param name="cc">The carbon copy (CC) adresses of the receivers.</param>
        /// <param name="bcc">Tthe blind carbon copy (BCC) adresses of the receivers.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendEmailAsync(string from, List<string> to, List<string> cc, List<string> bcc, string subject, string text)
        {
            return SendEmailAsync(from, to, cc, bcc, subject, text, null);
        }

        /// <summary>
        /// Send an Email to receivers asynchronously.
        /// </summary>
        /// <param name="from">The address displayed as the receivers' sender.</param>
        /// <param name="to">The email adresses of the receivers.</param>
        /// <param name="cc">The carbon copy (CC) adresses of the receivers.</param>
        /// <param name="bcc">The blind carbon copy (BCC) adresses of the receivers.</param>
        /// <param name="subject">The subject of the email.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Email attachments.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendEmailAsync(string from, List<string> to, List<string> cc, List<string> bcc, string subject, string text, List<MessageAttachment> attachments)
        {
            List<string> all = new List<string>();
            if (to != null)
                all.AddRange(to);
            if (cc != null)
                all.AddRange(cc.Select(a => "CC:" + a));
            if (bcc != null)
                all.AddRange(bcc.Select(a => "BCC:" + a));
            var message = new Message("EMAIL", all.ToArray(), subject, attachments, text, from);
            return SendAsync(message);
        }
        #endregion

        #region Push notification

        /// <summary>
        /// Send a push notification to a receiver.
        /// </summary>
        /// <param name="to">EMPLOYEE-guid or DEVICE-guid of the receiver.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendPushNotification(string to, string text)
        {
            return SendPushNotification(new List<string> { to }, String.Empty, text, null);
        }

        /// <summary>
        /// Send a push notification and attachment to a receiver.
        /// </summary>
        /// <param name="to">EMPLOYEE-guid or DEVICE-guid of the receiver.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Message id.</returns>
        public string SendPushNotification(string to, string text, List<MessageAttachment> attachments)
        {
            return SendPushNotification(new List<string> { to }, String.Empty, text, attachments);
        }

        /// <summary>
        /// Send a push notification to a receiver with custom subject.
        /// </summary>
        /// <param name="to">EMPLOYEE-guid or DEVICE-guid of the receiver.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendPushNotification(string to, string subject, string text)
        {
            return SendPushNotification(new List<string> { to }, subject, text);
        }

        /// <summary>
        /// Send a push notification with attachment to a receiver with custom subject.
        /// </summary>
        /// <param name="to">EMPLOYEE-guid or DEVICE-guid of the receiver.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Message id.</returns>
        public string SendPushNotification(string to, string subject, string text, List<MessageAttachment> attachments)
        {
            return SendPushNotification(new List<string> { to }, subject, text, attachments);
        }

        /// <summary>
        /// Send a push notification.
        /// </summary>
        /// <param name="to">EMPLOYEE-guids or DEVICE-guids of the receivers.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendPushNotification(List<string> to, string text)
        {
            return SendPushNotification(to, String.Empty, text, null);
        }

        /// <summary>
        /// Send a push notification with attachment.
        /// </summary>
        /// <param name="to">EMPLOYEE-guids or DEVICE-guids of the receivers.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Message id.</returns>
        public string SendPushNotification(List<string> to, string text, List<MessageAttachment> attachments)
        {
            return SendPushNotification(to, String.Empty, text, attachments);
        }

        /// <summary>
        /// Send a push notification with custom subject.
        /// </summary>
        /// <param name="to">EMPLOYEE-guids or DEVICE-guids of the receivers.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendPushNotification(List<string> to, string subject, string text)
        {
            return SendPushNotification(to, subject, text, null);
        }

        /// <summary>
        /// Send a push notification with custom subject and attachment.
        /// </summary>
        /// <param name="to">EMPLOYEE-guids or DEVICE-guids of the receivers.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Message id.</returns>
        public string SendPushNotification(List<string> to, string subject, string text, List<MessageAttachment> attachments)
        {
            var message = new Message("PUSHNOTIFICATION", to.ToArray(), subject, attachments, text);
            return Send(message);
        }

        /// <summary>
        /// Send a push notification to a receiver asynchronously.
        /// </summary>
        /// <param name="to">EMPLOYEE-guid or DEVICE-guid of the receiver.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendPushNotificationAsync(string to, string text)
        {
            return SendPushNotificationAsync(new List<string> { to }, String.Empty, text, null);
        }

        /// <summary>
        /// Send a push notification and attachment to a receiver asynchronously.
        /// </summary>
        /// <param name="to">EMPLOYEE-guid or DEVICE-guid of the receiver.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendPushNotificationAsync(string to, string text, List<MessageAttachment> attachments)
        {
            return SendPushNotificationAsync(new List<string> { to }, String.Empty, text, attachments);
        }

        /// <summary>
        /// Send a push notification to a receiver asynchronously with custom subject.
        /// </summary>
        /// <param name="to">EMPLOYEE-guid or DEVICE-guid of the receiver.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendPushNotificationAsync(string to, string subject, string text)
        {
            return SendPushNotificationAsync(new List<string> { to }, subject, text);
        }

        /// <summary>
        /// Send a push notification and attachment to a receiver asynchronously with custom subject.
        /// </summary>
        /// <param name="to">EMPLOYEE-guid or DEVICE-guid of the receiver.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendPushNotificationAsync(string to, string subject, string text, List<MessageAttachment> attachments)
        {
            return SendPushNotificationAsync(new List<string> { to }, subject, text, attachments);
        }

        /// <summary>
        /// Send a push notification asynchronously.
        /// </summary>
        /// <param name="to">EMPLOYEE-guids or DEVICE-guids of the receivers.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendPushNotificationAsync(List<string> to, string text)
        {
            return SendPushNotificationAsync(to, String.Empty, text, null);
        }

        /// <summary>
        /// Send a push notification and attachment asynchronously.
        /// </summary>
        /// <param name="to">EMPLOYEE-guids or DEVICE-guids of the receivers.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendPushNotificationAsync(List<string> to, string text, List<MessageAttachment> attachments)
        {
            return SendPushNotificationAsync(to, String.Empty, text, attachments);
        }

        /// <summary>
        /// Send a push notification with custom subject.
        /// </summary>
        /// <param name="to">EMPLOYEE-guids or DEVICE-guids of the receivers.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendPushNotificationAsync(List<string> to, string subject, string text)
        {
            return SendPushNotificationAsync(to, subject, text, null);
        }

        /// <summary>
        /// Send a push notification and attachment to receivers with custom subject.
        /// </summary>
        /// <param name="to">EMPLOYEE-guids or DEVICE-guids of the receivers.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="text">The send text.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendPushNotificationAsync(List<string> to, string subject, string text, List<MessageAttachment> attachments)
        {
            var message = new Message("PUSHNOTIFICATION", to.ToArray(), subject, attachments, text);
            return SendAsync(message);
        }

        #endregion

        #region Relay

        /// <summary>
        /// Send a relayed message.
        /// </summary>
        /// <param name="type">The message type.</param>
        /// <param name="to">The receiver of the message.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public string SendRelay(string type, string to, string subject, string text)
        {
            if (type.Equals("SMS") || type.Equals("EMAIL") || type.Equals("PUSHNOTIFICATION"))
                throw new Exception("Use SendSms(), SendEmail() or SendPushNotification() instead.");

            var message = new Message(type, to, subject, null, text);
            return Send(message);
        }
        /// <summary>
        /// Send a relayed message asynchronously.
        /// </summary>
        /// <param name="type">The message type.</param>
        /// <param name="to">The receiver of the message.</param>
        /// <param name="subject">The subject of the message.</param>
        /// <param name="text">The send text.</param>
        /// <returns>Message id.</returns>
        public Task<string> SendRelayAsync(string type, string to, string subject, string text)
        {
            if (type.Equals("SMS") || type.Equals("EMAIL") || type.Equals("PUSHNOTIFICATION"))
                throw new Exception("Use SendSms(), SendEmail() or SendPushNotification() instead.");

            var message = new Message(type, to, subject, null, text);
            return SendAsync(message);
        }

        #endregion
        #endregion

        private string Send(Message message)
        {
            MessageGatewayAgent mga = new MessageGatewayAgent(ExecutionContext, _publicEndpoint, _subSystem);
            string messageId;
            mga.SendMessage(message, Source, out messageId);
            return messageId;
        }

        private Task<string> SendAsync(Message message)
        {
            MessageGatewayAgent mga = new MessageGatewayAgent(ExecutionContext, _publicEndpoint, _subSystem);
            return mga.SendMessageAsync(message, Source);
        }
    }
}
