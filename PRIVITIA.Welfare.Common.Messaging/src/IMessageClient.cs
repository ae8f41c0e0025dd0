/*
 * Declares the synchronous and asynchronous contracts a messaging client must fulfil for SMS,
 * email, push notifications and relayed messages, plus a two-value SubSystem enum. Every operation
 * returns a string, or a Task of one, and overloads differ only in whether recipients are a single
 * string or a list and in which of sender, subject, copies and attachments are supplied.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PRIVITIA.Welfare.Common.Messaging
{
    /// <summary>
    /// Members are declared only; nothing here says which overload delegates to which, so each
    /// implementer decides how the shorter forms fill the omitted arguments.
    /// </summary>
    public interface IMessageClient
    {
		// ReSharper disable InconsistentNaming
		string SendSms(string to, string text);
		/// <summary>
		/// This form and the list form on the next line differ only in the recipient type, so a
		/// call passing a List&lt;string&gt; binds here only if the sender is given as the first
		/// string.
		/// </summary>
		string SendSms(string from, string to, string text);
		string SendSms(List<string> to, string text);
		string SendSms(string from, List<string> to, string text);

		/// <summary>
		/// The @ prefix makes the identifier exactly from, the same name the SMS overloads use
		/// without it, so named-argument calls use from: in both.
		/// </summary>
		string SendEmail(string @from, string to, string subject, string text);
		string SendEmail(string @from, string to, string subject, string text, List<MessageAttachment> attachments);
		string SendEmail(string @from, List<string> to, string subject, string text);
		string SendEmail(string @from, List<string> to, string subject, string text, List<MessageAttachment> attachments);
		string SendEmail(string @from, List<string> to, List<string> cc, List<string> bcc, string subject, string text);
		string SendEmail(string @from, List<string> to, List<string> cc, List<string> bcc, string subject, string text, List<MessageAttachment> attachments);


		/// <summary>
		/// The next three overloads share a leading (string, string) pair, so a call like
		/// SendPushNotification(to, text, null) is ambiguous between the attachments and the
		/// subject forms and will not compile without a cast.
		/// </summary>
		string SendPushNotification(string to, string text);
		string SendPushNotification(string to, string text, List<MessageAttachment> attachments);
		string SendPushNotification(string to, string subject, string text);
		string SendPushNotification(string to, string subject, string text, List<MessageAttachment> attachments);
		string SendPushNotification(List<string> to, string text);
		string SendPushNotification(List<string> to, string text, List<MessageAttachment> attachments);
		string SendPushNotification(List<string> to, string subject, string text);
		string SendPushNotification(List<string> to, string subject, string text, List<MessageAttachment> attachments);

		/// <summary>
		/// The relay kind is passed as a free string, so no enum or compile-time check limits which
		/// values reach the implementation.
		/// </summary>
		string SendRelay(string type, string to, string subject, string text);

		// ReSharper restore InconsistentNaming
	}

	/// <summary>
	/// Extends IMessageClient, so any async implementation must also provide every synchronous
	/// member above.
	/// </summary>
	public interface IMessageClientAsync : IMessageClient
	{
		// ReSharper disable InconsistentNaming
		Task<string> SendSmsAsync(string to, string text);
		Task<string> SendSmsAsync(string from, string to, string text);
		Task<string> SendSmsAsync(List<string> to, string text);
		Task<string> SendSmsAsync(string from, List<string> to, string text);

		Task<string> SendEmailAsync(string @from, string to, string subject, string text);
		Task<string> SendEmailAsync(string @from, string to, string subject, string text, List<MessageAttachment> attachments);
		Task<string> SendEmailAsync(string @from, List<string> to, string subject, string text);
		Task<string> SendEmailAsync(string @from, List<string> to, string subject, string text, List<MessageAttachment> attachments);
		Task<string> SendEmailAsync(string @from, List<string> to, List<string> cc, List<string> bcc, string subject, string text);
		Task<string> SendEmailAsync(string @from, List<string> to, List<string> cc, List<string> bcc, string subject, string text, List<MessageAttachment> attachments);


		Task<string> SendPushNotificationAsync(string to, string text);
		Task<string> SendPushNotificationAsync(string to, string text, List<MessageAttachment> attachments);
		Task<string> SendPushNotificationAsync(string to, string subject, string text);
		Task<string> SendPushNotificationAsync(string to, string subject, string text, List<MessageAttachment> attachments);
		Task<string> SendPushNotificationAsync(List<string> to, string text);
		Task<string> SendPushNotificationAsync(List<string> to, string text, List<MessageAttachment> attachments);
		Task<string> SendPushNotificationAsync(List<string> to, string subject, string text);
		Task<string> SendPushNotificationAsync(List<string> to, string subject, string text, List<MessageAttachment> attachments);
		
		Task<string> SendRelayAsync(string type, string to, string subject, string text);

		// ReSharper restore InconsistentNaming
	}

    /// <summary>
    /// Members take the default underlying values, Education 0 and Welfare 1, so reordering them
    /// changes any stored or serialized numeric value.
    /// </summary>
    public enum SubSystem
    {
	    Education,
        Welfare
    }
}
