/*
 * Holds a source, user name and password as plain settable strings.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
	public class LoginCredentials
	{
		public string Source { get; set; }
		public string User { get; set; }
		public string Password { get; set; }
	}
}
