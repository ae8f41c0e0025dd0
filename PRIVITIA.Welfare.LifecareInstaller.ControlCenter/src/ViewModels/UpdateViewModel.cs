/*
 * Drives the page that lists installation-media versions and either downloads the chosen version
 * or starts the installer from media already downloaded. When the page is shown with an empty
 * list, InitVersions runs on a background task. It either takes the migration path, which fetches
 * a fixed info text and later replaces the media directory with an unpacked migration installer,
 * or it asks the artifact repository for manifest versions, filters them against the installed
 * level and detects media already present. DownloadedVersion must be set before SelectedVersion,
 * because the selection setter and ButtonText compare against it to choose between DOWNLOAD and
 * INSTALL. The download command hands off to UpdateProgressViewModel, while the install command
 * launches the media's installer and shuts the application down. Faults from every background task
 * go to OnTaskException.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using PRIVITIA.Welfare.Common.Configuration;
    using PRIVITIA.Welfare.Common.Extensions;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
    using PRIVITIA.Welfare.LifecareInstaller.Setup;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

    using WE.Deploy.Actions;
    using WE.Deploy.DAL;
    using WE.Deploy.Manifests;
    
    public class UpdateViewModel : LccPageViewModelBase
    {
        private const string EdlevoInstallerMigrationUri = "https://delivery.example/public/EdlevoInstallerMigration.txt?sp=r&st=2026-08-19T12:01:47Z&se=2029-12-30T23:00:01Z&spr=https&sv=2026-02-06&sr=b&sig=<SAS_SIGNATURE>";
        private const string EdlevoInstallerUri = "https://installer-storage.example/edlevoinstaller/EdlevoInstaller.zip";
        /// <summary>
        /// Backs Versions. InitVersions fills it, keeping only versions at or above the installed
        /// level.
        /// </summary>
        private readonly ConcurrentObservableCollection<string> _versions;
        /// <summary>
        /// Id of the status notification used by UpdateStatusNotification. It is null until the
        /// first call.
        /// </summary>
        private string _notificationId;
        /// <summary>
        /// Version whose media is detected in the media directory. InitVersions sets it when that
        /// version's artifacts are reported downloaded, and it stays null otherwise.
        /// </summary>
        private string _downloadedVersion;
        private bool _isDownloading;
        private string _selectedVersion;
        private bool _migrateToEdlevoInstaller;
        private string _updateInfo = string.Empty;

        public UpdateViewModel(ApplicationViewModel applicationViewModel)
            : base(applicationViewModel)
        {
            _versions = new ConcurrentObservableCollection<string>();
        }

        public override string Name
        {
            get { return "InstallationMedia"; }
        }

        /// <summary>
        /// Returns true if downloading button is enabled.
        /// </summary>
        [DependsOnProperty("IsDownloading", "SelectedVersion", "MigrateToEdlevoInstaller")]
        public bool EnableDownloadButton
        {
            // Migration mode keeps the button enabled whatever the download state or selection,
            // because that path needs no version.
            get { return (!IsDownloading && !string.IsNullOrEmpty(SelectedVersion)) || MigrateToEdlevoInstaller; }
        }

        /// <summary>
        /// Button text. If downloaded version is select, value will be Install, otherwise Download.
        /// </summary>
        [DependsOnProperty("SelectedVersion", "DownloadedVersion")]
        public string ButtonText
        {
            // Example: with DownloadedVersion "B", selecting "B" gives INSTALL, while selecting
            // "C" or nothing gives DOWNLOAD. DownloadCommand branches on this exact text.
            get { return (SelectedVersion == DownloadedVersion && !string.IsNullOrEmpty(SelectedVersion)) ? "INSTALL" : "DOWNLOAD"; }
        }

        /// <summary>
        /// Returns true if back button is enabled.
        /// </summary>
        [DependsOnProperty("IsDownloading")]
        public bool EnableBackButton
        {
            get { return !IsDownloading; }
        }

        /// <summary>
        /// Returns true if version combobox is enabled.
        /// </summary>
        [DependsOnProperty("IsDownloading")]
        public bool EnableVersionCombobox
        {
            get { return !IsDownloading; }
        }

        /// <summary>
        /// Gets or sets the selected version.
        /// </summary>
        [DependsOnProperty("DownloadedVersion")]
        public string SelectedVersion
        {
            get
            {
                return _selectedVersion;
            }
            set
            {
                if (value != _selectedVersion)
                {
                    // On the first selection, while the field is still empty, an existing download
                    // of a version other than the installed level overrides the incoming value.
                    // For example, value "A" with DownloadedVersion "B" selects "B".
                    if (string.IsNullOrEmpty(_selectedVersion) &&
                        !string.IsNullOrEmpty(DownloadedVersion) &&
                        !DownloadedVersion.Equals(InstallationInformation.LevelString, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _selectedVersion = DownloadedVersion;
                    }
                    else
                    {
                        _selectedVersion = value;
                    }
                    
                    // Selecting the downloaded version shows where its media lives, and any other
                    // selection clears all notifications.
                    if (_selectedVersion == DownloadedVersion)
                    {
                        UpdateStatusNotification(NotificationType.Information, string.Format(
                            ResourceHandler.GetString("VersionInformation", _selectedVersion, InstallationDirectories.MediaDirectory)));
                    }
                    else
                    {
                        CloseAllNotifications();
                    }

                    RaisePropertyChanged("SelectedVersion");
                }
            }
        }

        /// <summary>
        /// Gets or sets the latest downloaded version.
        /// </summary>
        public string DownloadedVersion
        {
            get
            {
                return _downloadedVersion;
            }
            set
            {
                if (value != _downloadedVersion)
                {
                    _downloadedVersion = value;
                    RaisePropertyChanged("DownloadedVersion");
                }
            }
        }

        /// <summary>
        /// Gets or sets if view model is in a downloading state.
        /// </summary>
        public bool IsDownloading
        {
            get
            {
                return _isDownloading;
            }
            set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                    // Shows the wait cursor while busy and passes null when done.
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsDownloading");
                }
            }
        }

        /// <summary>
        /// Gets all installation media versions that may be downloaded.
        /// </summary>
        public ObservableCollection<string> Versions
        {
            get { return _versions; }
        }

        /// <summary>
        /// Download command.
        /// </summary>
        public ICommand DownloadCommand
        {
            get
            {
                return CreateCommand(param =>
                {
                    // Migration mode bypasses version download and install entirely.
                    if (_migrateToEdlevoInstaller)
                    {
                        Task.Factory.StartNew(DownloadEdlevoInstaller).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
                        return;
                    }

                    // Holding F or R while clicking requests a reinstall. For downloads the flag
                    // is passed to UpdateProgressViewModel; for installs it becomes the -reinstall
                    // argument.
                    if (ButtonText == "DOWNLOAD")
                    {
                        ThreadedDownload((string)param, Keyboard.IsKeyDown(Key.F) || Keyboard.IsKeyDown(Key.R));
                    }
                    else
                    {
                        ThreadedInstall(Keyboard.IsKeyDown(Key.F) || Keyboard.IsKeyDown(Key.R));
                    }
                });
            }
        }

        public string UpdateInfo
        {
            get { return _updateInfo; }
            set
            {
                // Raises the change notification even when the value is unchanged.
                _updateInfo = value;
                RaisePropertyChanged("UpdateInfo");
            }
        }

        public bool MigrateToEdlevoInstaller
        {
            get
            {
                return _migrateToEdlevoInstaller;
            }
            set
            {
                _migrateToEdlevoInstaller = value;
                RaisePropertyChanged("MigrateToEdlevoInstaller");
            }
        }

        /// <summary>
        /// Called when page is shown.
        /// </summary>
        public override void OnShow()
        {
            // Loads only while the list is empty, so returning to the page keeps earlier results.
            // In migration mode the list stays empty, so the load repeats on each visit.
            if (!_versions.Any())
            {
                // Unwrap is needed because StartNew on an async method yields a Task<Task>.
                // Without it, the fault continuation would watch only the outer task and miss
                // exceptions thrown after the first await.
                Task.Factory.StartNew(InitVersions).Unwrap().ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        /// <summary>
        /// Initializes the version combobox.
        /// </summary>
        private async Task InitVersions()
        {
            CloseAllNotifications();
            // The migration check runs first. When it applies, only the info text is fetched and
            // no versions are listed, and IsDownloading is never set.
            MigrateToEdlevoInstaller = ShouldMigrateToEdlevoInstaller();
            if (MigrateToEdlevoInstaller)
            {
                UpdateInfo = await GetUpdateInfoAsync(EdlevoInstallerMigrationUri);
                return;
            }
            // Disables the back button and version combobox and shows the wait cursor; the finally
            // block resets this even on failure.
            IsDownloading = true;
            try
            {
                UpdateStatusNotification(NotificationType.Information, ResourceHandler.GetString("CheckingVersions"));
                var artifactRepository = ApplicationViewModel.GatewayFactory.CreateArtifactRepository(ApplicationViewModel.InstallationParameters, null);
                var versions = await artifactRepository.GetManifestVersionsAsync();
                // Keeps versions that compare ordinally at or above the installed level. Of those,
                // only the installed level itself, full versions, or updates sharing the installed
                // release prefix are added.
                foreach (var version in versions.Where(version => string.CompareOrdinal(version, InstallationInformation.LevelString) >= 0))
                {
                    if (version == InstallationInformation.LevelString || VersionUtil.IsFullVersion(version) || InstallUpdateOverCurrentVersion(version))
                    {
                        _versions.Add(version);
                    }
                }

                var manifestRepository = new WE.Deploy.DAL.ManifestRepository();
                // A manifest already in the media directory names the candidate for
                // DownloadedVersion.
                if (File.Exists(Path.Combine(InstallationDirectories.MediaDirectory, manifestRepository.GetFileName())))
                {
                    var manifestReader = manifestRepository.Load(InstallationDirectories.MediaDirectory);
                    // Re-fetches the manifest for that version from the repository and saves it
                    // into the media directory. The completeness check then runs against the
                    // repository's manifest.
                    manifestReader = await DownloadManifestAsync(artifactRepository, manifestReader.GetManifest().Version);
                    // Counts the media as downloaded only when the downloader reports it so and
                    // the version is among those offered, so media for a filtered-out version is
                    // ignored.
                    if (CreateArtifactsDownloader(manifestReader, InstallationDirectories.MediaDirectory, artifactRepository).IsDownloaded()
                        && _versions.Contains(manifestReader.GetManifest().Version))
                    {
                        DownloadedVersion = manifestReader.GetManifest().Version;
                    }
                }

                // Must follow the DownloadedVersion assignment, because the setter may swap this
                // first value for the downloaded version. An empty list leaves the selection null.
                SelectedVersion = _versions.FirstOrDefault();
                if(string.IsNullOrEmpty(SelectedVersion))
                {
                    UpdateStatusNotification(NotificationType.Information, "Current version is " + InstallationInformation.LevelString);
                }
                // Info is fetched for the version actually selected, which may be the downloaded
                // one rather than the first listed.
                UpdateInfo = await GetUpdateInfoAsync(artifactRepository, SelectedVersion);
            }
            finally
            {
                IsDownloading = false;
            }
        }

        /// <summary>
        /// Returns true only when configuration is initialized, the license action reports an
        /// education subsystem, and the installed level compares ordinally at or above the
        /// last-version threshold. The threshold comes from the environment variable when it is
        /// set, otherwise from the built-in default.
        /// </summary>
        private bool ShouldMigrateToEdlevoInstaller()
        {
            if (!ConfigurationManager.IsInitialized)
            {
                return false;
            }

            var licenseAction = new LicenseAction(ConfigurationManager.Instance,
                null, null, null, "https://license.example/WE.License.Web");
            var lastVersion = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LastLifecareInstallerVersion"))
                ? "1500_000350"
                : Environment.GetEnvironmentVariable("LastLifecareInstallerVersion");
            return licenseAction.HasEducationSubsystem() && !string.IsNullOrEmpty(lastVersion) &&
                   string.CompareOrdinal(InstallationInformation.LevelString, lastVersion) >= 0;
        }

        private void DownloadEdlevoInstaller()
        {
            // The existing media directory is removed first. If that fails, nothing is downloaded
            // and the error has already been shown.
            if (!DeleteMediaDirectory())
            {
                return;
            }

            // Explorer opens on the target folder whether the installer was freshly downloaded or
            // already present, because both cases return true.
            if (DownloadEdlevoInstallerZipAndUnpack())
            {
                Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe"),
                    InstallationDirectories.EdlevoInstallerMediaDirectory);
            }
        }

        private bool DownloadEdlevoInstallerZipAndUnpack()
        {
            var zipPath = Path.Combine(InstallationDirectories.EdlevoInstallerMediaDirectory, "EdlevoInstaller.zip");
            try
            {
                // An existing target folder is treated as a finished download and reused without
                // checking its contents.
                if (!Directory.Exists(InstallationDirectories.EdlevoInstallerMediaDirectory))
                {
                    Directory.CreateDirectory(InstallationDirectories.EdlevoInstallerMediaDirectory);
                    // On download failure, the just-created folder is removed so that a later
                    // attempt does not take it for a finished download. DownloadZip has already
                    // reported the error.
                    if (!DownloadZip(EdlevoInstallerUri, zipPath))
                    {
                        Directory.Delete(InstallationDirectories.EdlevoInstallerMediaDirectory);
                        return false;
                    }
                    try
                    {
                        ZipFile.ExtractToDirectory(zipPath, InstallationDirectories.EdlevoInstallerMediaDirectory);
                    }
                    catch
                    {
                        // An extraction failure deletes the folder with its contents and rethrows
                        // to the outer catch, which reports the error and returns false.
                        Directory.Delete(InstallationDirectories.EdlevoInstallerMediaDirectory, true);
                        throw;
                    }
                    UpdateStatusNotification(NotificationType.Information,
                    "Edlevo installer downloaded and extracted successfully to " + InstallationDirectories.EdlevoInstallerMediaDirectory + ".", false);
                }
                else
                {
                    UpdateStatusNotification(NotificationType.Information,
                        "Edlevo installer already exists at " + InstallationDirectories.EdlevoInstallerMediaDirectory + ".", false);
                }

                return true;
            }
            catch (Exception ex)
            {
                UpdateStatusNotification(NotificationType.Error,
                    "Failed to download and extract Edlevo installer from " + EdlevoInstallerUri + " to " + InstallationDirectories.EdlevoInstallerMediaDirectory + "." + Environment.NewLine + ex.Message, false);
                return false;
            }
        }

        /// <summary>
        /// Blocking download of uri to installerPath. Any exception becomes an error notification
        /// and a false result instead of propagating.
        /// </summary>
        private bool DownloadZip(string uri, string installerPath)
        {
            try
            {
                using (var webClient = new WebClient())
                {
                    webClient.DownloadFile(uri, installerPath);
                }
                return true;
            }
            catch (Exception ex)
            {
                UpdateStatusNotification(NotificationType.Error,
                    "Failed to download " + uri + " to " + installerPath + "." + Environment.NewLine + ex.Message, false);
                return false;
            }
        }

        /// <summary>
        /// Recursively deletes the media directory. A missing directory counts as success, and a
        /// failure is reported and returns false.
        /// </summary>
        private bool DeleteMediaDirectory()
        {
            try
            {
                if (Directory.Exists(InstallationDirectories.MediaDirectory))
                {
                    Directory.Delete(InstallationDirectories.MediaDirectory, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                UpdateStatusNotification(NotificationType.Error,
                    "Failed to delete " + InstallationDirectories.MediaDirectory + "." + Environment.NewLine + ex.Message, false);
                return false;
            }
        }

        private async Task<string> GetUpdateInfoAsync(IArtifactRepository artifactRepository, string version)
        {
            // An empty version, as when no versions are listed, yields empty info without
            // contacting the repository.
            if (string.IsNullOrEmpty(version))
            {
                return string.Empty;
            }
            string updateInfoUri;
            try
            {
                // Reads the version's manifest to find its UpdateInfoUri. A manifest without one
                // yields empty info.
                var manifestUri = await artifactRepository.GetManifestUriAsync(version);
                using (var stream = manifestUri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    updateInfoUri = new ManifestRepository().Load(stream).GetManifest().UpdateInfoUri;
                }

                if (string.IsNullOrEmpty(updateInfoUri))
                {
                    return string.Empty;
                }

                return await GetUpdateInfoAsync(updateInfoUri);
            }
            catch (Exception ex)
            {
                // Manifest failures are logged and shown as an error, and empty info is returned
                // so the page load continues.
                var errorMessage = ResourceHandler.GetString("FailedToLoadUpdateInfo");
                EventLog.WriteError(ex, "{0}", errorMessage + " " + ex.Message);
                UpdateStatusNotification(NotificationType.Error, errorMessage, false);
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the overload above, this one never throws or notifies. Failures, including a
        /// non-success HTTP status raised by EnsureSuccessStatusCode, are returned as text and
        /// shown as the update info itself.
        /// </summary>
        private static async Task<string> GetUpdateInfoAsync(string updateInfoUri)
        {
            try
            {
                var uri = new Uri(updateInfoUri);
                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(uri);
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception e)
            {
                return "failed to download update info from " + updateInfoUri + "." + Environment.NewLine + "ErrorMessage: " + e.Message;
            }
        }

        /// <summary>
        /// Compares release prefixes of the installed level and the candidate's numeric level: the
        /// first 7 digits when the number has more than 9 digits, otherwise the first 6, or all
        /// digits if there are fewer. Example: installed 123456789 gives "123456" and candidate
        /// 123456999 gives "123456", so the result is true; candidate 124000000 gives "124000", so
        /// the result is false.
        /// </summary>
        private bool InstallUpdateOverCurrentVersion(string version)
        {
            var installLevel = InstallationInformation.Level.ToString(CultureInfo.InvariantCulture);
            var oldReleaseIdEndPos = installLevel.Length > 9 ? 7 : 6;
            var endPos = Math.Min(installLevel.Length, oldReleaseIdEndPos);
            var oldReleaseName = installLevel.Substring(0, endPos);

            var newInstallLevel = VersionUtil.LevelToInt(version).ToString(CultureInfo.InvariantCulture);
            var newReleaseIdEndPos = newInstallLevel.Length > 9 ? 7 : 6;
            var endNewPos = Math.Min(newInstallLevel.Length, newReleaseIdEndPos);
            var newReleaseName = newInstallLevel.Substring(0, endNewPos);

            return oldReleaseName.Equals(newReleaseName);
        }
       
        /// <summary>
        /// Downloads media from artifact repository in a new task context.
        /// </summary>
        /// <param name="version">Version to download.</param>
        /// <param name="reinstall">Download even if the version already has been downloaded.</param>
        private void ThreadedDownload(string version, bool reinstall)
        {
            Task.Factory.StartNew(() => StartDownload(version, reinstall)
                ).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Starts the installer from the downloaded media in a new task context.
        /// </summary>
        /// <param name="reinstall">Download even if media already exists.</param>
        private void ThreadedInstall(bool reinstall)
        {
            Task.Factory.StartNew(() => StartInstall(reinstall)
                ).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void StartDownload(string version, bool reinstall)
        {
            // The page change must run on the UI thread; if there is no application or dispatcher,
            // nothing happens. The progress page receives this page, the version and the reinstall
            // flag.
            Application.Current?.Dispatcher?.Invoke(() =>
                {
                    ChangeViewModel(new UpdateProgressViewModel(ApplicationViewModel, version, this, reinstall));
                });
        }

        private void StartInstall(bool reinstall)
        {
            string argument = reinstall ? "-reinstall" : string.Empty;
            // Runs the installer from the media directory with -reinstall or an empty argument. If
            // Process.Start throws, the task faults before shutdown and the application stays
            // open.
            Process.Start(System.IO.Path.Combine(InstallationDirectories.MediaDirectory, "LifecareInstaller.exe"), argument);
            Application.Current.Dispatcher?.Invoke(() =>
                {
                    // Shutdown runs on the UI thread, after the installer process has started.
                    Application.Current.Shutdown();
                });

        }

        public void UpdateStatusNotification(NotificationType type, string message, bool persistent = true)
        {
            // Passes back the id from the previous call and stores the returned one, so successive
            // status messages go through one tracked notification id.
            _notificationId = AddNotification(_notificationId, type, message, persistent);
        }

        private ArtifactsDownloader CreateArtifactsDownloader(ManifestReader manifestReader, string installMediaFolder, IArtifactRepository artifactRepository)
        {
            // The context carries only installation parameters, the target directory and the
            // manifest; the other constructor arguments are null. In this class the downloader is
            // used only for its IsDownloaded check.
            InstallContext context = new InstallContext(
                null,
                null,
                null,
                null,
                null)
            {
                InstallationParameters = ApplicationViewModel.InstallationParameters
            }
            .WithTargetDir(installMediaFolder)
            .WithManifest(manifestReader);

            var installationRepository = new InstallationRepository(context.ConfigurationManager);
            return new ArtifactsDownloader(context, artifactRepository, installationRepository, installMediaFolder, "Downloading");
        }

        /// <summary>
        /// Loads the version's manifest from the repository, creates the media directory if it is
        /// missing, saves the manifest there and returns the reader.
        /// </summary>
        private async Task<ManifestReader> DownloadManifestAsync(IArtifactRepository artifactRepository, string version)
        {
            string basePath = InstallationDirectories.MediaDirectory;
            var manifestUri = await artifactRepository.GetManifestUriAsync(version);

            using (var stream = manifestUri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var manifestRepository = new ManifestRepository();
                var manifestReader = manifestRepository.Load(stream);
                if (!Directory.Exists(basePath))
                {
                    Directory.CreateDirectory(basePath);
                }
                manifestRepository.Save(basePath, manifestReader.GetManifest());
                return manifestReader;
            }
        }
    }
}
