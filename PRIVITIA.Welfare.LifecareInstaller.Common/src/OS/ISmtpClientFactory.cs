/*
 * Creates an ISmtpClient for the named SMTP server. The returned client is disposable.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public interface ISmtpClientFactory
	{
		ISmtpClient CreateSmtpClient(string smtpServer);
	}
}
