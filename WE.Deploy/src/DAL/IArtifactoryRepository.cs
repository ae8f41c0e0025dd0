/*
 * Extends the artifact lookups with searching a build's artifacts by promotion status, reading an
 * artifact's installation config, publishing a manifest and promoting a build with a dry-run flag.
 * A second interface supplies the store's address, credentials and repository name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WE.Deploy.Entities;
using WE.Deploy.Manifests;

namespace WE.Deploy.DAL
{
    public interface IArtifactoryRepository : IArtifactRepository
    {
        Task<IEnumerable<ArtifactSearchResult>> SearchBuildArtifactsAsync(string buildName, string promotionStatus);
        Task<IisAppConfig> GetInstallationConfigAsync(IArtifact artifact);
        Task<Uri> PublishManifestAsync(Manifest manifest);
        Task<string> PromoteBuildAsync(string buildName, string buildNumber, string promotionStatus, string comment, bool dryRun);
    }

    public interface IArtifactoryConfiguration
    {
        string Uri { get; }
        string UserName { get; }
        string Password { get; }
        string Repository { get; }
    }
}
