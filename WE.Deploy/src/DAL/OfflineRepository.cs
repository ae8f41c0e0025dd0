/*
 * Artifacts of a release delivered as files instead of through Artifactory or the licence service:
 * a folder holding manifest.json and each artifact at <artifact id>\<version>\<artifact id>, the
 * layout artifacts are downloaded to. The path may also name the manifest file inside that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WE.Deploy.Manifests;

namespace WE.Deploy.DAL
{
    public class OfflineRepository : IArtifactRepository
    {
        private readonly string _rootPath;
        private readonly string _manifestPath;
        private readonly ManifestReader _manifestReader;

        /// <summary>
        /// An existing file is taken as the manifest itself and its folder as the root; any other
        /// path is taken as the root folder, with the manifest under ManifestRepository's file name
        /// inside it. GetFullPath resolves relative paths against the current directory.
        /// </summary>
        public OfflineRepository(string offlinePath)
        {
            var manifestRepository = new ManifestRepository();
            if (File.Exists(offlinePath))
            {
                _manifestPath = Path.GetFullPath(offlinePath);
                _rootPath = Path.GetDirectoryName(_manifestPath);
                using (var stream = File.OpenRead(_manifestPath))
                {
                    _manifestReader = manifestRepository.Load(stream);
                }
            }
            else
            {
                _rootPath = Path.GetFullPath(offlinePath);
                _manifestPath = Path.Combine(_rootPath, manifestRepository.GetFileName());
                _manifestReader = manifestRepository.Load(_rootPath);
            }
        }

        /// <summary>
        /// The version comes from the manifest loaded in the constructor; the file is not read
        /// again.
        /// </summary>
        public string GetManifestVersion()
        {
            return _manifestReader.GetManifest().Version;
        }

        public async Task SetDownloadUriAsync(IArtifact artifact)
        {
            artifact.SetDownloadUri(await GetDownloadUriAsync(artifact.GetBuildId(), artifact.GetVersion(), artifact.Id));
        }

        /// <returns>the artifact's file, or null when the offline package lacks it</returns>
        public Task<Uri> GetDownloadUriAsync(string buildId, string version, string artifactId)
        {
            // Root C:\rel, id "Portal.zip" and version "1.2" give
            // C:\rel\Portal.zip\1.2\Portal.zip; buildId is not part of the path.
            var path = Path.Combine(_rootPath, artifactId, version, artifactId);
            return Task.FromResult(File.Exists(path) ? new Uri(path) : null);
        }

        public Task<IEnumerable<string>> GetBuildVersionsAsync(string buildId)
        {
            // Versions are taken from the manifest in its own order, with no sorting.
            return Task.FromResult<IEnumerable<string>>(_manifestReader.GetBuilds().Where(b => b.Id == buildId).Select(b => b.Version).ToList());
        }

        public Task<IEnumerable<string>> GetManifestVersionsAsync()
        {
            // An offline release offers exactly one manifest version, the loaded one.
            return Task.FromResult<IEnumerable<string>>(new[] { GetManifestVersion() });
        }

        public Task<Uri> GetManifestUriAsync(string version)
        {
            // Null when another version is asked for or the manifest file is no longer there.
            return Task.FromResult(version == GetManifestVersion() && File.Exists(_manifestPath) ? new Uri(_manifestPath) : null);
        }

        public Task<IBuild> GetBuildAsync(string buildId, string version)
        {
            // Null when no build in the manifest matches both id and version.
            return Task.FromResult(_manifestReader.GetBuilds().FirstOrDefault(b => b.Id == buildId && b.Version == version));
        }
    }
}
