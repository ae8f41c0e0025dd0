/*
 * Names one account and the permission the PowerShell script grants it.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary
{
    public class AppPoolInfo
    {
        public string User { get; set; }

        public Permission Permission { get; set; }
    }
}
