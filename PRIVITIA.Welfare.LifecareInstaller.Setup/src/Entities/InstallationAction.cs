/*
 * Phases an installation step runs in; passed to IAction.Run and ISystemInstaller.GetActionCount.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public enum InstallationAction
    {
        PreInstall,
        Install,
        PostInstall,
        Uninstall,
        Rollback,
        ActivateFeatures,
        PostActivateFeatures
    }
}
