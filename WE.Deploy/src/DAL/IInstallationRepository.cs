/*
 * Contract recording which version of which IisAppType package is installed on each host, removing
 * a package per name and host, and adding a Manifest whose version can be read back.
 */
using WE.Deploy.Entities;
using ArtifactRole = PRIVITIA.Welfare.Common.Data.Configuration.ArtifactRole;
using PRIVITIA.Welfare.Common.Data;
using Newtonsoft.Json;
using PRIVITIA.Welfare.Common.TSS;

namespace WE.Deploy.DAL
{
    public interface IInstallationRepository
    {
        void AddPackage(string name, IisAppType type, string version, string host);
        void RemovePackage(string name, string host);
        string GetPackageVersion(string name, string host);
        void AddManifest(Manifest manifest);
        string GetManifestVersion();
    }
}
