/*
 * Works out which manifest artifacts this server needs and fetches each one from its resolved
 * source, either over the network or by copying from offline or installed media. The static entry
 * points build an artifact repository from the licenses of every domain and the media path chosen
 * by GetOfflineInstallMediaPath, then hand off to an instance. ShouldDownload filters artifacts by
 * version, cache, country, subsystem, role and license. Download resolves the URI, picks a target
 * path and calls DownloadWithRetry. Progress goes out through the context's OnInstallationStart
 * and OnActionProgress callbacks, with counts kept by DownloadArtifactsFromManifest.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy;
using WE.Deploy.Actions;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Manifests;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>
    ///     Download or copy artifacts from the manifest
    /// </summary>
    public class ArtifactsDownloader
    {
        private readonly IInstallContext _installContext;
        private readonly IArtifactRepository _artifactRepository;
        private readonly IInstallationRepository _installationRepository;
        /// <summary>
        /// When set, artifacts go to a cache laid out as target/buildId/version/id instead of the
        /// install directories, and artifacts already present there are skipped.
        /// </summary>
        private readonly string _downloadTarget;
        /// <summary>
        /// When null, the status text is worked out per run by GetStatusText.
        /// </summary>
        private readonly string _statusText;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ArtifactsDownloader" /> class.
        /// </summary>
        public ArtifactsDownloader(
            IInstallContext installContext,
            IArtifactRepository artifactRepository,
            IInstallationRepository installationRepository,
            string downloadTarget = null,
            string statusText = null)
        {
            _installContext = installContext;
            _artifactRepository = artifactRepository;
            _installationRepository = installationRepository;
            _downloadTarget = downloadTarget;
            _statusText = statusText;
        }

        /// <summary>
        ///     Download all artifacts from the manifest using the preferred sources
        /// </summary>
        public static void DownloadFromManifest(InstallContext installContext)
        {
            var installationRepository = new InstallationRepository(installContext.ConfigurationManager);
            // One license per domain in AllDomainNames, so the repository can resolve sources for
            // every licensed domain, not only this server's domains.
            var licenses = installContext.InstallationParameters.AllDomainNames
                .Select(domain => installContext.InstallationParameters.GetLicense(domain))
                .ToArray();

            var offlineInstallMediaPath = GetOfflineInstallMediaPath(installContext);
            var artifactRepository = installContext.ManifestReader.GetArtifactRepository(offlineInstallMediaPath, licenses);

            var artifactDownloader = new ArtifactsDownloader(installContext, artifactRepository,
                installationRepository);

            // Leaves downloadInstaller at false, so the installer zip is not fetched on this path.
            artifactDownloader.DownloadArtifactsFromManifest();
        }

        public static void DownloadArtifactFromManifest(IInstallContext installContext, IArtifact artifact)
        {
            var installationRepository = new InstallationRepository(installContext.ConfigurationManager);
            var licenses = installContext.InstallationParameters.AllDomainNames
                .Select(domain => installContext.InstallationParameters.GetLicense(domain))
                .ToArray();
            var offlineInstallMediaPath = GetOfflineInstallMediaPath(installContext);
            var artifactRepository = installContext.ManifestReader.GetArtifactRepository(offlineInstallMediaPath, licenses);
            var artifactDownloader = new ArtifactsDownloader(installContext, artifactRepository,
                installationRepository);
            // Calls Download directly and skips ShouldDownload, so the given artifact is fetched
            // even if it is already installed or filtered out for this server.
            artifactDownloader.Download(artifact);
        }

        public static string GetStatusText(IInstallContext installContext)
        {
            var offlineInstallMediaPath = GetOfflineInstallMediaPath(installContext);
            // A null media path makes both Exists checks return false, so the online case reports
            // "Downloading".
            return File.Exists(offlineInstallMediaPath) || Directory.Exists(offlineInstallMediaPath)
                ? "Copying"
                : "Downloading";
        }

        /// <summary>
        ///     Download artifacts from the manifest using the preferred sources
        /// </summary>
        public void DownloadArtifactsFromManifest(bool downloadInstaller = false)
        {
            // An empty manifest returns before OnInstallationStart fires, even when
            // downloadInstaller is true.
            if (!_installContext.ManifestReader.GetArtifacts().Any())
            {
                return;
            }

            var version = _installContext.ManifestReader.GetManifest().Version;
            var statusText = _statusText ?? GetStatusText(_installContext);
            _installContext.Log.TraceMsg(LogEventType.Start, "{0} version {1}", statusText, version);

            var numberOfDownloadedArtifacts = 0;

            // ToList takes a snapshot before the parallel filter. Without AsOrdered, the resulting
            // list need not keep manifest order. ShouldDownload can also mark same-version
            // artifacts as downloaded as a side effect here.
            var artifactsToDownload = _installContext.ManifestReader.GetArtifacts().ToList().AsParallel()
                .WithDegreeOfParallelism(Environment.ProcessorCount)
                .Where(a => ShouldDownload(a, out _)).ToList();
            var numberOfArtifactsToDownload = artifactsToDownload.Count;
            if (downloadInstaller)
            {
                // The installer zip is counted on top of the filtered artifacts, so progress
                // totals include it.
                ++numberOfArtifactsToDownload;
            }

            // Fires once with the total before any progress, even when the total is zero.
            _installContext.OnInstallationStart?.Invoke(string.Empty, 0, numberOfArtifactsToDownload);

            if (numberOfArtifactsToDownload == 0)
            {
                _installContext.Log.TraceMsg(LogEventType.Information, "No artifacts to download");
                _installContext.OnActionProgress?.Invoke("No artifacts to download",
                    InstallationAction.Install, 0, 0);
            }
            else
            {
                if (downloadInstaller)
                {
                    // First throws if the manifest has no build or artifact with these ids, and
                    // that aborts the whole run.
                    var installerArtifact = _installContext.ManifestReader.GetBuilds().First(b => b.Id.Equals("WE.Platform.LifecareInstaller")).GetArtifacts().First(a => a.Id == "WE.LifecareInstaller.zip");
                    // Each artifact raises two progress events, before and after. With three
                    // artifacts plus the installer the total is 4, and the events run
                    // (installer,0,4), (installer,1,4), (first,1,4), (first,2,4) and so on up to 4
                    // of 4.
                    _installContext.OnActionProgress?.Invoke(installerArtifact.Id, InstallationAction.Install, numberOfDownloadedArtifacts, numberOfArtifactsToDownload);
                    Download(installerArtifact);
                    // Extraction reads the path recorded by Download, so it must follow a
                    // successful Download of the same artifact.
                    ExtractLifecareInstaller(installerArtifact.GetDownloadedPath());
                    // Runs after extraction so the new executable is in place before the old
                    // separate folder is removed.
                    DeleteObsoleteLifecareInstallerFolder();
                    _installContext.OnActionProgress?.Invoke(installerArtifact.Id, InstallationAction.Install, ++numberOfDownloadedArtifacts, numberOfArtifactsToDownload);
                }
                foreach (var artifact in artifactsToDownload)
                {
                    _installContext.OnActionProgress?.Invoke(artifact.Id, InstallationAction.Install,
                        numberOfDownloadedArtifacts, numberOfArtifactsToDownload);
                    // A failure in Download is rethrown, which stops the loop and skips the
                    // closing Stop log.
                    Download(artifact);
                    _installContext.OnActionProgress?.Invoke(artifact.Id, InstallationAction.Install,
                        ++numberOfDownloadedArtifacts, numberOfArtifactsToDownload);
                }
            }

            _installContext.Log.TraceMsg(LogEventType.Stop, "{0} artifacts", statusText);
        }

        private void ExtractLifecareInstaller(string lifecareInstallerZipPath)
        {
            using (var unzipAction = new UnzipAction(lifecareInstallerZipPath, new SysLogWrapper(_installContext.Log)))
            {
                // Only the installer executable, its companion files and the SNI library are taken
                // from the zip. Matching ignores case, and the ten-second timeout bounds regex
                // evaluation.
                var filesToExtract = new Regex("^(LifecareInstaller.exe.*|Microsoft.Data.SqlClient.SNI.x86.dll)$", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(10));
                unzipAction.Unzip(_installContext.InstallationDirectories.TargetDirectory, filesToExtract);
            }
        }

        /// <summary>
        ///     Lifecare installer previously existed as a new/separate artifact. The lifecareinstaller folder should be deleted.
        /// </summary>
        private void DeleteObsoleteLifecareInstallerFolder()
        {
            // The folder sits directly under the target directory, next to the files extracted
            // above.
            var lifecareInstallerPath = Path.Combine(_installContext.InstallationDirectories.TargetDirectory, "LifecareInstaller");
            if (Directory.Exists(lifecareInstallerPath))
            {
                try
                {
                    Directory.Delete(lifecareInstallerPath, true);
                    _installContext.Log.TraceMsg(LogEventType.Information, "Deleted folder {0}", lifecareInstallerPath);
                }
                catch (Exception exception)
                {
                    // Errors are only logged, so a locked or undeletable folder does not stop the
                    // download run.
                    _installContext.Log.TraceMsg(LogEventType.Error, exception,
                        "Failed to delete folder {0} due to exception {1}", lifecareInstallerPath, exception.Message);
                }
            }
        }

        /// <summary>
        ///     Test if there is any artifact that should be downloaded
        /// </summary>
        public bool IsDownloaded()
        {
            // Returns true when no artifact passes ShouldDownload, including when the manifest is
            // empty. Like the download path, it can mark same-version artifacts as downloaded
            // while it checks.
            return !_installContext.ManifestReader.GetArtifacts().ToList().AsParallel()
                .WithDegreeOfParallelism(Environment.ProcessorCount)
                .Any(a => ShouldDownload(a, out _));
        }

        // Offline installer with our own path
        private static string GetOfflineInstallMediaPath(IInstallContext installContext)
        {
            // An empty location, when there is no entry assembly, skips the offline-folder branch
            // and falls through to the installed-media checks.
            string executingFileLocation = Assembly.GetEntryAssembly()?.Location ?? string.Empty;
            // The case-insensitive prefix test tells apart a run from outside the media directory,
            // such as a copied installer, from a run of the installed copy.
            if (!string.IsNullOrEmpty(executingFileLocation) &&
                !executingFileLocation.StartsWith(installContext.InstallationDirectories.MediaDirectory,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                // A LifecareOffline folder beside the executable becomes the offline source.
                // Without one, the result is null and the online source is used.
                var offlinePath = Path.Combine(Path.GetDirectoryName(executingFileLocation) ?? string.Empty, "LifecareOffline");
                if (Directory.Exists(offlinePath))
                {
                    return offlinePath;
                }

                return null;
            }

            // If there's existing installation, use the media from the installation
            if (installContext.ExistingInstallationInfo.Installed)
            {
                // An existing installation whose media directory has been removed falls back to
                // online media.
                if (!Directory.Exists(installContext.InstallationDirectories.MediaDirectory))
                {
                    return null;
                }

                return installContext.InstallationDirectories.MediaDirectory;
            }

            return null; // Use online install media (default)
        }

        /// <summary>
        /// Checks run in a fixed order and the first that decides wins. Callers here discard
        /// logMessage.
        /// </summary>
        private bool ShouldDownload(IArtifact artifact, out string logMessage)
        {
            logMessage = string.Empty;
            if (_installContext.Reinstall)
            {
                // Reinstall forces every artifact to download, bypassing every filter below,
                // license and role checks included.
                return true;
            }

            // Installed package versions are stored under the artifact id without its extension,
            // so "x.zip" is looked up as "x".
            var packageName = Path.GetFileNameWithoutExtension(artifact.Id);
            var artifactTypesThatSkipDownloadIfSameVersion = new[] {ArtifactType.ImpService, ArtifactType.Database};
            // Short-circuits to false on a fresh install, so the repository is not queried.
            var isInstalledArtifactWithSameVersion = _installContext.ExistingInstallationInfo.Installed && _installationRepository
                .GetPackageVersion(packageName, _installContext.InstallationParameters.GetThisServer())
                .Equals(artifact.GetVersion(), StringComparison.InvariantCultureIgnoreCase);
            // Copy media from installation if exists before skip
            if (artifactTypesThatSkipDownloadIfSameVersion.Contains(artifact.Type) &&
                isInstalledArtifactWithSameVersion)
            {
                var installTarget = GetInstallTarget(artifact);
                if (File.Exists(installTarget))
                {
                    // For these two types an installed file with the same version is registered as
                    // the download result, so later steps can use it even though nothing is
                    // fetched.
                    artifact.Downloaded(installTarget);
                }
            }

            // Any artifact type with the same installed version is skipped. The block above only
            // adds the reuse of the existing file.
            if (isInstalledArtifactWithSameVersion)
            {
                logMessage = $"Skip downloading {artifact.Id} due to already installed";
                return false;
            }

            if (!string.IsNullOrEmpty(_downloadTarget) && !string.IsNullOrEmpty(artifact.Id))
            {
                // Matches the layout Download writes into the cache, target/buildId/version/id.
                var pathInDownloadFolder = Path.Combine(_downloadTarget,
                    artifact.GetBuildId(), artifact.GetVersion(), artifact.Id);
                if (File.Exists(pathInDownloadFolder))
                {
                    logMessage = $"Skip downloading {artifact.Id} due to already downloaded";
                    return false;
                }
            }

            // An artifact with no countries applies everywhere. Otherwise one matching country is
            // enough.
            if (!artifact.Countries.Any() ||
                artifact.Countries.Any(country => _installContext.IsCountry(country.ToString())))
            {
                // An artifact with no business units never passes here, because Any over an empty
                // sequence is false.
                if (artifact.BusinessUnits.Select(businessUnit => businessUnit.ConvertToSubSystem()).Any(subSystem =>
                        _installContext.InstallationParameters.IsEnabled(subSystem)))
                {
                    var serverRole = _installContext.InstallationParameters.GetServerRole();

                    // Exclusion is checked first, so an excluded role rejects the artifact even if
                    // another of its roles matches.
                    if (!artifact.ExcludeRoles.Any(role => serverRole.HasDeploymentRole(role.ToString())))
                    {
                        // Movable artifacts accept any movable role in place of their own Roles
                        // list.
                        var serverRolesFromArtifact = artifact.Movable //IisAppMovable
                            ? IisAppMovableRolesUtil.GetAllMovableRoles()
                            : artifact.Roles.Select(role => role.ToString());

                        if (serverRolesFromArtifact.Any(role => serverRole.HasDeploymentRole(role)))
                        {
                            if (artifact.InstallOnPremises)
                            {
                                // With no feature trigger the artifact is accepted. Otherwise a
                                // license of any of this server's domains must carry the feature.
                                if (string.IsNullOrEmpty(artifact.FeatureTrigger) ||
                                    _installContext.InstallationParameters.DomainNames.Select(domainName =>
                                        _installContext.GetLicenseForDomain(domainName)).Any(license =>
                                        license.HasFeature(artifact.FeatureTrigger)))
                                {
                                    return true;
                                }

                                logMessage = $"Skip downloading {artifact.Id} due to not enabled in license";
                            }
                            else
                            {
                                logMessage = $"Skip downloading {artifact.Id} due to not install on premises";
                            }
                        }
                        else
                        {
                            logMessage = $"Skip downloading {artifact.Id} due to missing role";
                        }
                    }
                    else
                    {
                        logMessage = $"Skip downloading {artifact.Id} due to exclude role";
                    }
                }
                else
                {
                    logMessage = $"Skip downloading {artifact.Id} due to subsystem";
                }
            }
            else
            {
                logMessage = $"Skip downloading {artifact.Id} due to country";
            }

            return false;
        }

        private void Download(IArtifact artifact)
        {
            try
            {
                // Blocks on the asynchronous URI lookup, because this method is synchronous.
                _artifactRepository.SetDownloadUriAsync(artifact).GetAwaiter().GetResult();
                // An artifact left without a URI is logged and skipped, without marking it
                // downloaded and without an error.
                if (!artifact.TryGetDownloadUri(out var source))
                {
                    _installContext.Log.TraceMsg(LogEventType.Information, "Skipping {0}", artifact.Id);
                    return;
                }
                string installTarget;

                if (string.IsNullOrEmpty(_downloadTarget))
                {
                    installTarget = GetInstallTarget(artifact);
                    if (File.Exists(installTarget))
                    {
                        // Clears the old file first, so a failed attempt does not leave an earlier
                        // version in place under the same name.
                        File.Delete(installTarget);
                    }

                    var directoryInfo = Directory.GetParent(installTarget);
                    // The pattern check also covers a null parent, where no directory is created.
                    if (directoryInfo is {Exists: false})
                    {
                        Directory.CreateDirectory(directoryInfo.FullName);
                    }
                }
                else
                {
                    var buildDirectory = Path.Combine(_downloadTarget, artifact.GetBuildId());
                    // Keeps only the version being fetched. For example, fetching 2.1 into
                    // D:\cache\B deletes D:\cache\B\2.0, and the file lands at
                    // D:\cache\B\2.1\x.zip.
                    DeleteOtherVersions(artifact.GetVersion(), buildDirectory);
                    var artifactDirectory = Path.Combine(buildDirectory, artifact.GetVersion());
                    if (!Directory.Exists(artifactDirectory))
                    {
                        Directory.CreateDirectory(artifactDirectory);
                    }

                    installTarget = Path.Combine(artifactDirectory, artifact.Id);
                }

                DownloadWithRetry(source, installTarget, artifact.Id);
                // Records where the file landed. Later steps such as installer extraction read
                // this path back.
                artifact.Downloaded(installTarget);
            }
            catch (Exception exception)
            {
                _installContext.Log.TraceMsg(LogEventType.Error, exception,
                    "Failed to download {0} due to exception {1}", artifact.Id, exception.Message);
                // Logged here with the artifact id, then rethrown so callers stop.
                throw;
            }
        }

        /// <summary>
        /// Only ImpService and Database have their own directories. Every other type, including
        /// unlisted ones, resolves to the IIS applications directory.
        /// </summary>
        private string GetInstallDirectory(ArtifactType artifactType)
        {
            switch (artifactType)
            {
                case ArtifactType.ImpService:
                    return _installContext.InstallationDirectories.ImpScriptPackagesDirectory;
                case ArtifactType.Database:
                    return _installContext.InstallationDirectories.DatabasePackagesDirectory;
                case ArtifactType.ImpScriptPackage:
                case ArtifactType.VersionInformation:
                case ArtifactType.SystemDiagnostics:
                case ArtifactType.Certificates:
                case ArtifactType.Lifecare:
                case ArtifactType.InstallerPackage:
                    return _installContext.InstallationDirectories.IisApplicationsDirectory;

                case ArtifactType.IisApp:
                case ArtifactType.ThirdParty:
                default:
                    return _installContext.InstallationDirectories.IisApplicationsDirectory;
            }
        }

        /// <summary>
        /// The file name is the artifact id unchanged, for example Database "db.zip" goes to
        /// DatabasePackagesDirectory\db.zip.
        /// </summary>
        private string GetInstallTarget(IArtifact artifact)
        {
            var installDirectory = GetInstallDirectory(artifact.Type);
            return Path.Combine(installDirectory, artifact.Id);
        }

        private static void DeleteOtherVersions(string versionToKeep, string buildDirectory)
        {
            if (!Directory.Exists(buildDirectory))
            {
                return;
            }

            foreach (var versionNumberDirectory in
                     Directory.GetDirectories(buildDirectory).Select(d => new DirectoryInfo(d)))
            {
                // Names are compared ignoring case, so "V2.1" counts as the version to keep when
                // fetching "v2.1".
                if (!versionNumberDirectory.Name.Equals(versionToKeep, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Deletes recursively, so anything inside other version folders is lost.
                    versionNumberDirectory.Delete(true);
                }
            }
        }

        private void DownloadWithRetry(Uri uri, string path, string file, int retry = 0)
        {
            try
            {
                // The same call handles file URIs from offline or installed media and remote URIs,
                // so copying and downloading share one code path.
                using (var source = uri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var dest = File.Create(path))
                {
                    var stopWatch = new Stopwatch();
                    stopWatch.Start();

                    source.CopyTo(dest);

                    stopWatch.Stop();
                    // Integer division by 1048576 reports whole megabytes, so a 1.5 MB file logs
                    // as 1 and anything smaller logs as 0.
                    var size = new FileInfo(path).Length / 1048576;
                    var throughput = size / stopWatch.Elapsed.TotalSeconds;
                    if (uri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _installContext.Log.TraceMsg(LogEventType.Information, "Copied file {0}", file);
                    }
                    else
                    {
                        _installContext.Log.TraceMsg(LogEventType.Information,
                            "Downloaded {0} {1} MB ({2:N2} MB/s)", file, size, throughput);
                    }
                }
            }
            catch (Exception)
            {
                // Attempts are numbered 0 to 3, so there are four in total. The fourth failure
                // deletes the partial file and rethrows to Download.
                if (retry == 3)
                {
                    File.Delete(path);
                    throw;
                }

                // GetLeftPart(Path) drops the query string from the logged URI.
                _installContext.Log.TraceMsg(LogEventType.Information, "Failed to download {0} from {1}", file, uri.GetLeftPart(UriPartial.Path));
                // A fixed one-second pause between attempts, with no backoff.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));

                // Retries recurse, so the depth is bounded by the retry limit above.
                DownloadWithRetry(uri, path, file, retry + 1);
            }
        }
    }
}
