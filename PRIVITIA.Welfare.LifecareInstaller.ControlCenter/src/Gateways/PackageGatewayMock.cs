/*
 * Stands in for IPackageGateway with fixed in-memory lists and no real transfers, using
 * Thread.Sleep to block the calling thread on most calls. The build list includes one named "Paket
 * Error", whose download throws, so the failure path can be exercised next to the successful ones.
 * DownloadPackage and CopyDownloadedZipPackage throw NotSupportedException, and
 * CopyDownloadedPackageBuild does nothing.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public class PackageGatewayMock : IPackageGateway
    {
        public IEnumerable<PackageInformation> GetPackageInformations()
        {
            // Blocks for half a second, so a call on the UI thread freezes the UI for that long.
            System.Threading.Thread.Sleep(500);

            return new List<PackageInformation>
            {
                new PackageInformation {Name = "Paketinformation 1"},
                new PackageInformation {Name = "Paketinformation 2"},
                new PackageInformation {Name = "Paketinformation 3"},
                new PackageInformation {Name = "Paketinformation 4"},
                new PackageInformation {Name = "Paketinformation 5"}
            };
        }

        public IEnumerable<PackageInformation> GetCurrentPackageInformations()
        {
            System.Threading.Thread.Sleep(500);

            return new List<PackageInformation>
            {
                new PackageInformation {Name = "Paketinformation 1"},
                new PackageInformation {Name = "Paketinformation 2"},
                new PackageInformation {Name = "Paketinformation 3"},
                new PackageInformation {Name = "Paketinformation 4"},
                new PackageInformation {Name = "Paketinformation 5"}
            };
        }

        /// <summary>
        /// Returns at once, and its three names are a subset of the five listed above.
        /// </summary>
        public IEnumerable<PackageInformation> GetDownloadedPackageInformations()
        {
            return new List<PackageInformation>
            {
                new PackageInformation {Name = "Paketinformation 2"}, 
                new PackageInformation {Name = "Paketinformation 4"},
                new PackageInformation {Name = "Paketinformation 5"}
            };
        }

        /// <summary>
        /// The name argument is only copied into PackageName on each of the five builds.
        /// </summary>
        public IEnumerable<Build> GetPackageBuilds(string name)
        {
            System.Threading.Thread.Sleep(500);

            return new List<Build>
            {
                new Build {PackageName = name, BuildName = "Paket 1"},
                new Build {PackageName = name, BuildName = "Paket 2"},
                new Build {PackageName = name, BuildName = "Paket 3"},
                new Build {PackageName = name, BuildName = "Paket 4"},
                new Build {PackageName = name, BuildName = "Paket Error"}
            };
        }

        public void DownloadPackage(Package build)
        {
            throw new System.NotSupportedException();
        }

        public void DownloadPackageBuild(Build build)
        {
            // Waits two seconds first, so the error case also takes that long before it throws.
            System.Threading.Thread.Sleep(2000);

            // Uses an exact, case-sensitive comparison that matches the fifth build returned by
            // GetPackageBuilds.
            if (build.BuildName.Equals("Paket Error"))
            {
                throw new System.Exception("Error Package");
            }
        }

        public Build GetDownloadedPackageBuild(string name)
        {
            // Returns "Paket 1" for every name, whether or not that package is in the downloaded
            // list.
            return new Build {PackageName = name, BuildName = "Paket 1"};
        }

        public void CopyDownloadedPackageBuild(string packageName)
        {
        }

        public void CopyDownloadedZipPackage(string sourcePath)
        {
            throw new System.NotSupportedException();
        }
    }
}
