/*
 * Contract for one artifact in a build. It carries identity, hashes, type and targeting: business
 * units, countries, roles, excluded roles and cloud or on-premises. It also holds state filled in
 * during a deploy: installation config, download path, installed version and download URI.
 * UseInstallationConfig, Downloaded, Installed and SetDownloadUri set that state, and the matching
 * getters read it back.
 */
using System;
using WE.Deploy.Entities;

namespace WE.Deploy.Manifests
{
    // ReSharper disable once InconsistentNaming
    public interface IArtifact
    {
        string Id { get; }
        string TeamName { get; }
        string Name { get; }
        string Sha1 { get; }
        string Sha256 { get; }
        BusinessUnit[] BusinessUnits { get; }
        Country[] Countries { get; }
        ArtifactRole[] ExcludeRoles { get; }
        ArtifactRole[] Roles { get; }
        bool Movable { get; }
        ArtifactType Type { get; }
        bool InstallOnCloud { get; }
        bool InstallOnPremises { get; }
        string FeatureTrigger { get; }
        DateTime Created { get; set; }

        void UseInstallationConfig(IisAppConfig installationConfig);

        void Downloaded(string path);

        bool IsDownloaded();

        string GetDownloadedPath();

        void Installed(string version);

        bool IsInstalled();

        string GetInstalledVersion();

        string GetVersion();

        bool TryGetDownloadUri(out Uri uri);

        string GetBuildId();

        bool IsAllowedForAny(System.Collections.Generic.IEnumerable<BusinessUnit> businessUnits);

        void SetDownloadUri(Uri downloadUri);

        string GetDownloadPath(string storagePath);

        string PrepareDownloadPath(string storagePath);
    }
}
