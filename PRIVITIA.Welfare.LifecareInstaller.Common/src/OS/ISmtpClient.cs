/*
 * Sends System.Net.Mail messages and is IDisposable, so each instance belongs in a using block.
 */
using System;
using System.Net.Mail;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public interface ISmtpClient : IDisposable
	{
		void Send(MailMessage message);
	}
}
