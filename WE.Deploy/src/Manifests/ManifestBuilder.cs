/*
 * Fluent builder for a Manifest. Artifacts are grouped into builds keyed by build id, the With
 * methods set manifest fields, and GetManifest copies the builds in and derives IsPublic.
 * Repository, ArtifactoryUri and Version start as empty strings rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WE.Deploy.Entities;

namespace WE.Deploy.Manifests
{
  public class ManifestBuilder
  {
    private readonly Dictionary<string, Build> _builds;
    private readonly Manifest _manifest;
    private string _promotionStatus;

    public ManifestBuilder()
    {
      _manifest = new Manifest
      {
        Repository = string.Empty,
        ArtifactoryUri = string.Empty,
        Version = string.Empty,
      };
      _builds = new Dictionary<string, Build>();
    }

    public ManifestBuilder AddArtifact(
      string buildId,
      string version,
      string artifactId,
      string sha1,
      string sha256,
      DateTime created)
    {
      // The first artifact for a build id creates the build with that artifact's version; later
      // artifacts join the existing build.
      if (!_builds.TryGetValue(buildId, out var build))
      {
        build = new Build(buildId, version);
        _builds.Add(buildId, build);
      }

      build.AddArtifact(artifactId, version, sha1, sha256, created);
      return this;
    }

    public ManifestBuilder RemoveBuild(string buildId)
    {
      _builds.Remove(buildId);
      return this;
    }

    public IEnumerable<IArtifact> GetArtifacts(string buildId)
    {
      if (_builds.TryGetValue(buildId, out var build))
      {
        return build.GetArtifacts();
      }
      // An unknown build id yields an empty sequence instead of throwing.
      return Enumerable.Empty<Artifact>();
    }

    public ManifestBuilder WithPromotionStatus(string repoPrefix, string promotionStatus)
    {
      // Prefix rel with status Staging gives repository rel-staging. The status keeps its original
      // case for the IsPublic check.
      _manifest.Repository = $"{repoPrefix}-{promotionStatus.ToLowerInvariant()}";
      _promotionStatus = promotionStatus;
      return this;
    }

    public ManifestBuilder WithArtifactoryUri(string artifactoryUri)
    {
      _manifest.ArtifactoryUri = artifactoryUri;
      return this;
    }

    public ManifestBuilder WithVersion(string version)
    {
      _manifest.Version = version;
      return this;
    }

    public ManifestBuilder WithProcapitaLevel(string level)
    {
      _manifest.ProcapitaLevel = level;
      return this;
    }

    public ManifestBuilder WithProcapitaVersion(string version)
    {
      _manifest.ProcapitaVersion = version;
      return this;
    }

    public ManifestBuilder WithCreatedDate()
    {
      // UTC time in ISO 8601 form with milliseconds and a Z suffix.
      _manifest.Created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
      return this;
    }

    public ManifestBuilder WithUpdateInfoUri(string updateInfoUri)
    {
      _manifest.UpdateInfoUri = updateInfoUri;
      return this;
    }

    public Manifest GetManifest()
    {
      // Returns the same Manifest instance on every call, refreshing Builds and IsPublic from the
      // current state. IsPublic is true only for the status staging, in any letter case, and false
      // when no status was set.
      _manifest.Builds = _builds.Values.Select(b => b.GetBuild()).ToArray();
      _manifest.IsPublic =
      !string.IsNullOrEmpty(_promotionStatus) && _promotionStatus.Equals("staging", StringComparison.InvariantCultureIgnoreCase);
      
      return _manifest;
    }
  }
}
