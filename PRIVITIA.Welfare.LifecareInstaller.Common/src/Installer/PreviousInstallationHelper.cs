/*
 * Reads a previous installation from the installer registry: the target directory and two levels
 * converted by VersionUtil.LevelToInt, with missing levels read as "0". A level of 0 counts as not
 * installed, so Installed is cleared and the path emptied, while LastSuccessfullLevel is kept.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
public static class PreviousInstallationHelper
{
public static ExistingInstallationInfo GetPreviousInstallationInformation(InstallerRegistry registry)
{
    ExistingInstallationInfo existing = new()
    {
        Installed = true,
        InstallationPath = GetLifecareInstallerInstallationPath(registry),
        Level = VersionUtil.LevelToInt(registry.TryReadRegistryKey("LevelInteger") ?? "0"),
        LastSuccessfullLevel = VersionUtil.LevelToInt(registry.TryReadRegistryKey("LastSuccessfullLevelInteger") ?? "0")
    };

    if (existing.Level != 0)
    {
        return existing;
    }

    existing.Installed = false;
    existing.InstallationPath = string.Empty;

    return existing;
}

private static string GetLifecareInstallerInstallationPath(InstallerRegistry registry)
{
    return registry.TryReadRegistryKey("TargetDir");
}
}
}
