/*
 * Collects the artifacts of one build around a single Entities.Build record that every artifact
 * shares through SetBuild. AddArtifact keeps one artifact per id, preferring the newest, and
 * GetBuild copies the artifacts' records back into that build record.
 */
namespace WE.Deploy.Manifests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WE.Deploy.Entities;

    internal class Build : IBuild
    {
        private readonly Entities.Build _build;
        private readonly List<Artifact> _artifacts;

        public string Id => _build.Id;

        public string Version => _build.Version;

        public Build(string id, string version)
        {
            _build = new Entities.Build
            {
                Id = id,
                Version = version
            };
            _artifacts = new List<Artifact>();
        }

        /// <summary>
        /// Keeps the artifact with the latest Created per id; equal or older ones are ignored.
        /// Replacing one also overwrites the shared build version for all artifacts: adding A at t1
        /// with 1.0, then A at a later t2 with 2.0-pre, leaves one A and every GetVersion returns
        /// 2.0-pre.
        /// </summary>
        public void AddArtifact(string id, string version, string sha1, string sha256, DateTime created)
        {
            var artifact = _artifacts.FirstOrDefault(a => a.Id == id);
            if (artifact == null || created > artifact.Created)
            {
                if (artifact != null)
                {
                    // newer artifact found in pre-release, take over its version
                    _artifacts.Remove(artifact);
                    _build.Version = version;
                    artifact = new Artifact(id, sha1, sha256, created);
                }
                else
                {
                    artifact = new Artifact(id, sha1, sha256, created);
                }
                artifact.SetBuild(_build);
                _artifacts.Add(artifact);
            }
        }

        /// <summary>
        /// Deferred: Core or Private artifacts come first, then the rest, each group in insertion
        /// order.
        /// </summary>
        public IEnumerable<IArtifact> GetArtifacts()
        {
            foreach (var artifact in _artifacts.Where(a => a.Roles.Contains(ArtifactRole.Core) || a.Roles.Contains(ArtifactRole.Private)))
                yield return artifact;
            
            foreach (var artifact in _artifacts.Where(a => !a.Roles.Contains(ArtifactRole.Core) && !a.Roles.Contains(ArtifactRole.Private)))
                yield return artifact;
        }

        /// <summary>
        /// No id check here, so the same id added twice gives two artifacts.
        /// </summary>
        public void AddBuildArtifact(BuildArtifact buildArtifact)
        {
            var artifact = new Artifact(buildArtifact);
            artifact.SetBuild(_build);
            _artifacts.Add(artifact);
        }

        public Entities.Build GetBuild()
        {
            // Rebuilt on each call so artifacts added since the last call are included.
            _build.Artifacts = _artifacts.Select(a => a.GetBuildArtifact()).ToArray();
            return _build;
        }
    }
}
