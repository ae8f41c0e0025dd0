/*
 * Wraps a BuildArtifact record and adds the state a deployment tracks for it: where it was
 * downloaded, which version is installed, its download address and the build it belongs to.
 * Descriptive properties read straight through to the wrapped record. UseInstallationConfig
 * overwrites that record from an installation config, converting strings and app types into enums.
 * Version-related members read the build given to SetBuild, so SetBuild must come before
 * IsInstalled, GetVersion, GetBuildId, GetDownloadPath or PrepareDownloadPath.
 */
namespace WE.Deploy.Manifests
{
    using System;
    using System.IO;
    using System.Linq;
    using WE.Deploy.Entities;

    internal class Artifact : IArtifact
    {
        /// <summary>
        /// Null until Downloaded is called; IsDownloaded treats null and empty alike as not
        /// downloaded.
        /// </summary>
        private string _downloadedToPath;
        private string _installedVersion;
        private Uri _downloadUri;
        /// <summary>
        /// Shared by reference with the owning Build and its other artifacts, so a version change
        /// made there shows up here too.
        /// </summary>
        private Entities.Build _build;
        /// <summary>
        /// Never replaced; UseInstallationConfig writes into it and GetBuildArtifact hands out this
        /// same instance.
        /// </summary>
        private readonly BuildArtifact _buildArtifact;

        public string Id => _buildArtifact.Id;

        public string TeamName => _buildArtifact.TeamName;

        /// <summary>
        /// Removes every ".zip" in the id, not only a trailing one, and is case-sensitive:
        /// "App.zip" gives "App", "App.ZIP" stays as it is.
        /// </summary>
        public string Name => _buildArtifact.Id.Replace(".zip", string.Empty);

        public string Sha1 => _buildArtifact.Sha1;
        public string Sha256 => _buildArtifact.Sha256;

        public BusinessUnit[] BusinessUnits => _buildArtifact.BusinessUnits;

        public Country[] Countries => _buildArtifact.Countries;

        public ArtifactRole[] ExcludeRoles => _buildArtifact.ExcludeRoles;

        public ArtifactRole[] Roles => _buildArtifact.Roles;

        public bool Movable => _buildArtifact.Movable;

        public ArtifactType Type => _buildArtifact.Type;

        public bool InstallOnCloud => _buildArtifact.InstallOnCloud;

        public bool InstallOnPremises => _buildArtifact.InstallOnPremises;

        public string FeatureTrigger => _buildArtifact.FeatureTrigger;

        public DateTime Created { get; set; }

        /// <summary>
        /// The record starts with only id and hashes; the other descriptive properties keep the
        /// record's defaults until UseInstallationConfig fills them.
        /// </summary>
        public Artifact(string id, string sha1, string sha256, DateTime created)
            : this(new BuildArtifact { Id = id, Sha1 = sha1, Sha256 = sha256 })
        {
            this.Created = created;
        }

        internal Artifact(BuildArtifact buildArtifact)
        {
            _buildArtifact = buildArtifact;
        }

        /// <summary>
        /// A null config leaves the record untouched. Fields are written one after another, so an
        /// unsupported country, role or type throws after earlier fields such as TeamName and
        /// BusinessUnits have already been replaced.
        /// </summary>
        public void UseInstallationConfig(IisAppConfig installationConfig)
        {
            if (installationConfig == null)
            {
                return;
            }

            _buildArtifact.TeamName = installationConfig.TeamName;
            _buildArtifact.BusinessUnits = installationConfig.BusinessUnits.Select(ConvertBusinessUnit).ToArray();
            _buildArtifact.Countries = installationConfig.Countries.Select(ConvertCountry).ToArray();
            _buildArtifact.ExcludeRoles = installationConfig.ExcludeRoles.Select(ConvertRole).ToArray();
            _buildArtifact.Roles = installationConfig.Roles.Select(ConvertRole).ToArray();
            _buildArtifact.Movable = installationConfig.Movable;
            _buildArtifact.Type = ConvertType(installationConfig.Type);
            _buildArtifact.InstallOnCloud = installationConfig.InstallOnCloud;
            _buildArtifact.InstallOnPremises = installationConfig.InstallOnPremises;
            _buildArtifact.FeatureTrigger = installationConfig.FeatureTrigger;
        }

        public void Downloaded(string path)
        {
            _downloadedToPath = path;
        }

        public bool IsDownloaded()
        {
            return !string.IsNullOrEmpty(_downloadedToPath);
        }

        public string GetDownloadedPath()
        {
            return _downloadedToPath;
        }

        public void Installed(string version)
        {
            _installedVersion = version;
        }

        /// <summary>
        /// Case-insensitive, so "1.2.0-RC" installed against build version "1.2.0-rc" counts as
        /// installed; before Installed is called the recorded value is null and the result is
        /// false.
        /// </summary>
        public bool IsInstalled()
        {
            return _build.Version.Equals(_installedVersion, StringComparison.InvariantCultureIgnoreCase);
        }

        public string GetInstalledVersion()
        {
            return _installedVersion;
        }

        public string GetVersion()
        {
            return _build.Version;
        }

        /// <summary>
        /// Gives false and a null uri until SetDownloadUri has been given a non-null value.
        /// </summary>
        public bool TryGetDownloadUri(out Uri uri)
        {
            uri = _downloadUri;
            return _downloadUri != null;
        }

        /// <returns>true when the artifact names none of the business units (it serves all) or one of those given</returns>
        public bool IsAllowedForAny(System.Collections.Generic.IEnumerable<BusinessUnit> businessUnits)
        {
            // Example: own units {KIR, KAR} with given {KAR} is true; no own units is true even
            // for an empty input; own units {KIR} with an empty input is false.
            return BusinessUnits.Length == 0 || BusinessUnits.Any(businessUnits.Contains);
        }

        public string GetBuildId()
        {
            return _build.Id;
        }

        public void SetBuild(Entities.Build build)
        {
            _build = build;
        }

        public void SetDownloadUri(Uri downloadUri)
        {
            _downloadUri = downloadUri;
        }

        public BuildArtifact GetBuildArtifact()
        {
            return _buildArtifact;
        }

        /// <summary>
        /// With storage "D:\store", Id "App.zip" and version "1.2" the result is
        /// "D:\store\App.zip\1.2\App.zip"; PrepareDownloadPath creates only the folders above the
        /// last segment.
        /// </summary>
        public string GetDownloadPath(string storagePath)
        {
            var downloadFolder =
                $"{Id}\\{GetVersion()}\\{Id}";

            return Path.Combine(storagePath, downloadFolder);
        }

        /// <summary>
        /// Deletes the whole id folder, including every earlier version under it, then creates the
        /// version folder, so the returned path itself does not exist yet.
        /// </summary>
        public string PrepareDownloadPath(string storagePath)
        {
            string rootFolder = Path.Combine(storagePath, Id);

            if (Directory.Exists(rootFolder))
            {
                Directory.Delete(rootFolder, true);
            }

            string downloadedPath = GetDownloadPath(storagePath);

            string parentFolder = Directory.GetParent(downloadedPath)?.FullName;

            if (parentFolder != null)
            {
                Directory.CreateDirectory(parentFolder);
            }

            return downloadedPath;
        }

        /// <summary>
        /// Any IisAppType value not listed, including an undefined numeric value, throws.
        /// </summary>
        private static ArtifactType ConvertType(IisAppType iisAppType)
        {
            switch (iisAppType)
            {
                case IisAppType.IisApplication:
                    return ArtifactType.Web;
                case IisAppType.WindowsService:
                    return ArtifactType.WindowsService;
                case IisAppType.Batch:
                    return ArtifactType.Batch;
                case IisAppType.TopShelfService:
                    return ArtifactType.TopShelfService;
                case IisAppType.Database:
                    return ArtifactType.Database;
                case IisAppType.TssScript:
                    return ArtifactType.TssScript;
                case IisAppType.Application:
                    return ArtifactType.Application;
                case IisAppType.Classic:
                    return ArtifactType.Classic;
                case IisAppType.StaticWebApp:
                    return ArtifactType.StaticWebApp;
                default:
                    throw new InvalidOperationException($"IisAppType {iisAppType} not supported");
            }
        }

        /// <summary>
        /// Case-insensitive; an unknown name maps to BusinessUnit.NA instead of throwing, unlike
        /// countries and roles.
        /// </summary>
        private static BusinessUnit ConvertBusinessUnit(string businessUnit)
        {
            switch (businessUnit.ToUpperInvariant())
            {
                case "PLATFORM": return BusinessUnit.Platform;
                case "KIR": return BusinessUnit.KIR;
                case "KAR": return BusinessUnit.KAR;
                case "FTB": return BusinessUnit.FTB;
                case "IFO": return BusinessUnit.IFO;
                case "VOO": return BusinessUnit.VoO;
                case "BOU": return BusinessUnit.BOU;
                case "CSI": return BusinessUnit.CSI;
                case "ECPLANNING": return BusinessUnit.EcPlanning;
                default: return BusinessUnit.NA;
            }
        }

        /// <summary>
        /// Case-insensitive; any other code throws and aborts UseInstallationConfig.
        /// </summary>
        private static Country ConvertCountry(string country)
        {
            switch (country.ToUpperInvariant())
            {
                case "SE": return Country.SE;
                case "FI": return Country.FI;
                case "NO": return Country.NO;
                default: throw new InvalidOperationException($"Country {country} not supported");
            }
        }

        /// <summary>
        /// Case-insensitive and used for both Roles and ExcludeRoles; an unknown role throws.
        /// </summary>
        private static ArtifactRole ConvertRole(string role)
        {
            switch (role.ToUpperInvariant())
            {
                case "CORE": return ArtifactRole.Core;
                case "PRIVATE": return ArtifactRole.Private;
                case "INTRANET": return ArtifactRole.Intranet;
                case "PUBLIC": return ArtifactRole.Public;
                case "PAAS": return ArtifactRole.PAAS;
                case "COMPUTE": return ArtifactRole.Compute;
                case "WSB": return ArtifactRole.WSB;
                case "ALL": return ArtifactRole.All;
                default: throw new InvalidOperationException($"Role {role} not supported");
            }
        }
    }
}
