/*
 * Declares asynchronous lookups in a store of builds and manifests. It gives the versions of a
 * build or of the manifests, download and manifest URIs, and a build's details by id and version.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WE.Deploy.Manifests;

namespace WE.Deploy.DAL
{
    public interface IArtifactRepository
    {
        Task SetDownloadUriAsync(IArtifact artifact);
        Task<Uri> GetDownloadUriAsync(string buildId, string version, string artifactId);
        Task<IEnumerable<string>> GetBuildVersionsAsync(string buildId);
        Task<IEnumerable<string>> GetManifestVersionsAsync();
        Task<Uri> GetManifestUriAsync(string version);
        Task<IBuild> GetBuildAsync(string buildId, string version);
    }
}
