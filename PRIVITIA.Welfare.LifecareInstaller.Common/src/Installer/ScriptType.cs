/*
 * Names the two script kinds that GetScript in IInstallationParameters selects between.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public enum ScriptType
    {
        IMP = 0,
        META = 1
    }
}
