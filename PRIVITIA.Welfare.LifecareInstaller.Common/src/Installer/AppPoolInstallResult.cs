/*
 * Three-level outcome of an application pool install: success, warning or failure.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public enum AppPoolInstallResult
    {
        Success,
        Warning,
        Fail
    }
}
