/*
 * Contract for deploying, removing and checking IIS applications identified by their source zip
 * path, with or without diagnosis and an optional state provider.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public interface IIisManager
    {
        void DeployAndDiagnose(string filePath, bool addStateProvider);
        void DeployWithoutDiagnose(string filePath, bool addStateProvider);
        void Remove(string sourceZipPath);

        void RemoveIisApplication(string siteName, string appName);

        bool IsInstalled(string sourceZipPath);
        bool IsDiagnosed(string sourceZipPath);
    }
}
