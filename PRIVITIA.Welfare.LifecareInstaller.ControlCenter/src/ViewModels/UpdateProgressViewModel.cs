/*
 * Shows progress while the install media for one version are downloaded. OnShow starts a
 * background task. It fetches that version's manifest from the artifact repository, saves a copy
 * in the media directory and builds an install context. The context carries progress callbacks and
 * a log written both to file and to LogList, and then the manifest's artifacts are downloaded. The
 * callbacks turn action counts into ProgressPercent and ActionStatus. On success a new
 * UpdateViewModel is shown. On any failure the error is logged and passed to the UpdateViewModel
 * given to the constructor, and that page is shown again.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows.Input;
using WE.Deploy.DAL;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using PRIVITIA.Welfare.Common.Configuration;
using System.IO;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class UpdateProgressViewModel : LccPageViewModelBase
    {
        private readonly string _version;
        private readonly UpdateViewModel _updateViewModel;
        /// <summary>
        /// Passed on as the Reinstall setting of the install context.
        /// </summary>
        private readonly bool _reinstall;
        private int _totalActionCount;
        /// <summary>
        /// Reset to 0 in OnInstallationStart and not changed anywhere else here, so progress
        /// depends only on the current action index.
        /// </summary>
        private int _totalActionOffset;
        private string _actionStatus;
        private double _progressPercent;
        private bool _showLog;
        private readonly WE.Deploy.DAL.IArtifactRepository _artifactRepository;

        public UpdateProgressViewModel(ApplicationViewModel applicationViewModel, string version, UpdateViewModel updateViewModel, bool reinstall)
            : base(applicationViewModel)
        {
            _version = version;
            _updateViewModel = updateViewModel;
            _reinstall = reinstall;
            // Built from ApplicationViewModel.InstallationParameters, so the login on the start
            // page must have set them before this page is created.
            _artifactRepository = ApplicationViewModel.GatewayFactory.CreateArtifactRepository(
                        ApplicationViewModel.InstallationParameters);

            LogList = new ConcurrentObservableCollection<string>();
            // Every change to the log raises a change of LogList itself, so bindings on the
            // property refresh too.
            LogList.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs args)
            {
                OnPropertyChanged("LogList");
            };
        }

        public ConcurrentObservableCollection<string> LogList { get; private set; }

        public ICommand ToggleLogCommand
        {
            get
            {
                // A new command is created on each get.
                return CreateCommand(delegate(object param) { ShowLog = !ShowLog; });
            }
        }

        public override string Name
        {
            get
            {
                return "DownloadingVersion";
            }
        }

        public string ActionStatus
        {
            get
            {
                return _actionStatus;
            }
            set
            {
                if (_actionStatus != value)
                {
                    _actionStatus = value;
                    RaisePropertyChanged("ActionStatus");
                }
            }
        }

        public double ProgressPercent
        {
            get
            {
                return _progressPercent;
            }
            set
            {
                // Raises the change even when the value is unchanged, unlike ActionStatus.
                _progressPercent = value;
                RaisePropertyChanged("ProgressPercent");
            }
        }

        public bool ShowLog
        {
            get
            {
                return _showLog;
            }
            set
            {
                _showLog = value;
                RaisePropertyChanged("ShowLog");
            }
        }

        public override void OnShow()
        {
            // StartNew with an async method gives a task whose outer part ends at the first
            // awaited step. The OnlyOnFaulted continuation therefore does not see later faults,
            // and DownloadVersion handles those in its own catch.
            Task.Factory.StartNew(DownloadVersion).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task DownloadVersion()
        {
            try
            {
                // Also saves the manifest into the media directory, which the context then uses as
                // its target directory.
                var manifestReader = await DownloadManifestAsync(InstallationDirectories.MediaDirectory);

                var installContext = new InstallContext(null, null, null, null, null)
                {
                    OnInstallationStart = OnInstallationStart,
                    OnActionProgress = OnActionProgress,
                    InstallationParameters = ApplicationViewModel.InstallationParameters,
                    Reinstall = _reinstall
                }.WithTargetDir(InstallationDirectories.MediaDirectory).WithManifest(manifestReader);
                // Uses the context's InstallId, so the log can only be attached after the context
                // is built.
                installContext.Log = new DuplexLog(
                                         new Log(LogEventType.Debug, InstallationDirectories.LogDirectory, installContext.InstallId),
                                         new InstallerUiLog(LogList));
                // Runs synchronously on this task, so the page change below waits for all
                // downloads.
                DownloadArtifacts(installContext);                

                // A fresh UpdateViewModel is shown on success. The one passed in is used only on
                // the error path.
                ChangeViewModel(new UpdateViewModel(ApplicationViewModel));
            }
            catch (Exception e)
            {
                var errorMessage = ResourceHandler.GetString("FailedToDownloadInstallMedia");
                EventLog.WriteError(e, "{0}", errorMessage + " " + e.Message);
                // The message goes to the page being returned to, because this page is left right
                // afterwards.
                _updateViewModel.UpdateStatusNotification(NotificationType.Error, errorMessage, false);
                ChangeViewModel(_updateViewModel);
            }
        }

        private void DownloadArtifacts(IInstallContext installContext)
        {
            var previousInstallationRepository = new InstallationRepository(installContext.ConfigurationManager);
            var downloader = new ArtifactsDownloader(installContext, _artifactRepository, previousInstallationRepository, installContext.TargetDirectory, "Downloading");
            downloader.DownloadArtifactsFromManifest(true);
        }

        private void OnInstallationStart(string installationType, int systemCount, int totalActionCount)
        {
            _totalActionOffset = 0;
            _totalActionCount = totalActionCount;
        }

        private void OnActionProgress(string artifact, InstallationAction installationAction, int current, int total)
        {
            // Both counts are shifted by one. With offset 0 and total 4, current 0 gives 1/5 = 20%
            // and current 3 gives 4/5 = 80%. The +1 also keeps the divisor at least 1 when the
            // total is 0.
            ProgressPercent = CalculatePercent(installationAction, _totalActionOffset + current + 1, _totalActionCount + 1);
            ActionStatus = string.Format(ResourceHandler.GetString("DownloadingArtifact"), artifact);
        }

        /// <summary>
        /// Uninstall actions count down, so 20% for an install step becomes 80% for an uninstall
        /// step.
        /// </summary>
        private static double CalculatePercent(InstallationAction action, int current, int total)
        {
            var percent = ((double)current / (double)total) * 100.0;
            if (action == InstallationAction.Uninstall)
            {
                return 100.0 - percent;
            }
            return percent;
        }

        private async Task<WE.Deploy.Manifests.ManifestReader> DownloadManifestAsync(string basePath)
        {
            var manifestUri = await _artifactRepository.GetManifestUriAsync(_version);
            using (var stream = manifestUri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var manifestRepository = new ManifestRepository();
                var manifestReader = manifestRepository.Load(stream, null);

                // Makes sure the media directory exists before the manifest is saved there.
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
