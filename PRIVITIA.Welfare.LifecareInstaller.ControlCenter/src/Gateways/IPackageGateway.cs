/*
 * The package contract the control center works against. It lists all packages, the downloaded
 * ones and the current ones, and gives the builds of a named package. It downloads a whole package
 * or a single build, and copies a downloaded build by name or a zip package from a source path.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using Build = PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models.Build;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public interface IPackageGateway
    {
        IEnumerable<PackageInformation> GetPackageInformations();
        IEnumerable<PackageInformation> GetDownloadedPackageInformations();
        IEnumerable<PackageInformation> GetCurrentPackageInformations();
        IEnumerable<Build> GetPackageBuilds(string name);
        void DownloadPackage(Package package);
        void DownloadPackageBuild(Build build);
        Build GetDownloadedPackageBuild(string name);
        void CopyDownloadedPackageBuild(string name);
        void CopyDownloadedZipPackage(string sourcePath);
    }
}
