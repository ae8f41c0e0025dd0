/*
 * Wraps a loaded Manifest and rebuilds Build objects from its entries. Its artifacts can then be
 * listed, filtered by business unit, and fetched from a repository chosen by offline path, license
 * keys and the IsPublic flag.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Manifests
{
  public class ManifestReader
  {
    private readonly IList<Build> _builds;
    private readonly Manifest _manifest;

    public ManifestReader(Manifest manifest)
    {
      _manifest = manifest;
      _builds = new List<Build>();
      foreach (var build in manifest.Builds)
      {
        var b = new Build(build.Id, build.Version);
        foreach (var ba in build.Artifacts)
        {
          b.AddBuildArtifact(ba);
        }

        _builds.Add(b);
      }
    }

    public static ManifestReader Empty()
    {
      return new ManifestReader(new Manifest());
    }

    public IEnumerable<IArtifact> GetArtifacts()
    {
      var artifacts = _builds.SelectMany(b => b.GetArtifacts()).ToArray();
      // Artifacts with the Core or Private role come first, then all the others. The two filters
      // are complements, so each artifact is yielded exactly once, and ToArray keeps the builds
      // from being walked twice.
      foreach (var artifact in artifacts.Where(a => a.Roles.Contains(ArtifactRole.Core) || a.Roles.Contains(ArtifactRole.Private)))
      {
        yield return artifact;
      }

      foreach (var artifact in artifacts.Where(a => !a.Roles.Contains(ArtifactRole.Core) && !a.Roles.Contains(ArtifactRole.Private)))
      {
        yield return artifact;
      }
    }

    public IEnumerable<IBuild> GetBuilds()
    {
      return _builds;
    }

    public IEnumerable<IBuild> GetBuildsForBusinessUnits(IEnumerable<BusinessUnit> businessUnits)
    {
      // A build qualifies when any one of its artifacts is allowed for any of the given units.
      return _builds.Where(b => b.GetArtifacts().Any(a => a.IsAllowedForAny(businessUnits)));
    }

    public IArtifactRepository GetArtifactRepository(string offlinePath, string[] licenseKeys)
    {
      // A file or directory at offlinePath takes priority, but only if its manifest version equals
      // this one. A mismatch throws rather than falling back; with no such path, the license keys
      // decide.
      if (!string.IsNullOrEmpty(offlinePath) && (Directory.Exists(offlinePath) || File.Exists(offlinePath)))
      {
        var offlineRepository = new OfflineRepository(offlinePath);
        var version = offlineRepository.GetManifestVersion();

        if (_manifest.Version.Equals(version))
        {
          return offlineRepository;
        }

        throw new System.Exception(
          $"Found offline package with version {version} ({offlinePath}), please change to a package with version {_manifest.Version}");
      }

      return GetArtifactRepository(licenseKeys);
    }

    public IArtifactRepository GetArtifactRepository(params string[] licenseKeys)
    {
      // The license service is used only for public manifests with at least one key. Otherwise the
      // repository named in the manifest is used, at its ArtifactoryUri.
      if (_manifest.IsPublic && licenseKeys.Any())
      {
        return new LicenseServiceRepository(ConfigurationManager.Instance, licenseKeys);
      }

      return new ArtifactoryRepository(new ArtifactoryConfiguration(
        _manifest.ArtifactoryUri, string.Empty, string.Empty, _manifest.Repository));
    }

    public Manifest GetManifest()
    {
      return _manifest;
    }
  }
}
