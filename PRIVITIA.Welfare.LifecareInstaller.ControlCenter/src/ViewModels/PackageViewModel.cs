/*
 * Page for fetching a package by the name the user types, then deploying it to IIS. The download
 * runs on a background task through the package gateway. On success the package becomes
 * DownloadedPackage, and a notification appears whose install button calls
 * InstallDownloadedPackage. That method deploys the package through an IisManager and copies the
 * zip through the gateway. Status messages reuse one notification id. The two busy flags drive the
 * wait cursor and enable or disable the download, install and back buttons.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using Log = PRIVITIA.Welfare.LifecareInstaller.Common.Log.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class PackageViewModel : LccPageViewModelBase
    {
        /// <summary>
        /// Built once in the constructor and used only to deploy the downloaded package.
        /// </summary>
        private readonly IIisManager _iisManager;
        private readonly InstallationDirectories _installationDirectories;
        /// <summary>
        /// The last package downloaded successfully; a failed download puts back the earlier value.
        /// </summary>
        private Package _downloadedPackage;
        private bool _isDownloadingPackage;
        private bool _isInstallingPackage;
        private bool _isOfflineMode;
        private string _userSpecifiedPackageId;
        /// <summary>
        /// Id of the page's status notification. Each AddNotification call is given this id and its
        /// result is stored back here, so successive status and package messages share one id.
        /// </summary>
        private string _notificationId;
        private readonly Log _log;

        public string PackageName
        {
            get
            {
                return ResourceHandler.GetString("Package");
            }
        }

        public ICommand DownloadPackageCommand
        {
            // Casts the parameter to Package and only starts the background download, so the
            // command returns at once.
            get { return CreateCommand(param => ThreadedDownloadPackage((Package)param)); }
        }

        public override string Name
        {
            get { return "Package"; }
        }

        public PackageViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            // The timestamp, down to ten-thousandths of a second, gives each page instance its own
            // log file name with the prefix iis_applications_.
            string dateString = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss.ffff");
            string filenameBase = "iis_applications_" + dateString;
            // The log directory and the IIS downloads directory both derive from the registry
            // value TargetDir.
            _installationDirectories = new InstallationDirectories(Registry.ReadRegistryKey("TargetDir"));
            _log = new Log(LogEventType.All, _installationDirectories.LogDirectory, filenameBase);
            var executionContext = ApplicationViewModel.ExecutionContext;
            var configurationManager = ConfigurationManager.Instance;
            var installationParameters = new InstallationParametersMeta(null, null, null);
            var licenseHandler = new LicenseHandler(configurationManager, InstallationInformation.LevelString, DiskLicensePackageUri, null);
            // The downloads directory given here is the same one InstallDownloadedPackage uses to
            // build local paths for packages that are not on a local drive.
            _iisManager = new IisManager(executionContext, _log, configurationManager, installationParameters,
                _installationDirectories, licenseHandler, SubSystem.Updater, _installationDirectories.IisDownloadsDirectory, null);
        }

        public override void OnShow()
        {
            // InitPackage only closes open notifications; the continuation runs only if that task
            // faults.
            Task.Factory.StartNew(InitPackage)
                .ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        [DependsOnProperty("UserSpecifiedPackageId")]
        public Package UserSpecifiedPackage
        {
            get
            {
                // Each read returns a new Package whose Name is the typed id, so trimming a
                // package's Name during download does not change UserSpecifiedPackageId.
                return new Package { Name = UserSpecifiedPackageId };
            }
        }

        public bool IsOfflineMode
        {
            get
            {
                return _isOfflineMode;
            }
            set
            {
                if (_isOfflineMode != value)
                {
                    _isOfflineMode = value;
                    RaisePropertyChanged("IsOfflineMode");
                }
            }
        }

        public Package DownloadedPackage
        {
            get
            {
                return _downloadedPackage;
            }
            set
            {
                // Compares by reference, so assigning the same instance raises nothing, while
                // assigning a different but equal package does raise the notification.
                if (!ReferenceEquals(_downloadedPackage, value))
                {
                    _downloadedPackage = value;
                    RaisePropertyChanged("DownloadedPackage");
                }
            }
        }

        [DependsOnProperty("DownloadedPackage", "IsDownloadingPackage", "IsInstallingPackage")]
        public bool ShowInstallPackageButton
        {
            get
            {
                // The install button appears only after a successful download and while neither a
                // download nor an install is running.
                return DownloadedPackage != null && !IsDownloadingPackage && !IsInstallingPackage;
            }
        }


        [DependsOnProperty("IsDownloadingPackage", "IsInstallingPackage", "UserSpecifiedPackageId")]
        public bool EnableDownloadPackageButton
        {
            get
            {
                // An id that is null, empty or only whitespace keeps the download button disabled.
                return !IsDownloadingPackage && !IsInstallingPackage && !String.IsNullOrWhiteSpace(UserSpecifiedPackageId);
            }
        }

        [DependsOnProperty("IsDownloadingPackage", "IsInstallingPackage")]
        public bool EnableBackButton
        {
            get
            {
                return !IsDownloadingPackage && !IsInstallingPackage;
            }
        }

        public string UserSpecifiedPackageId
        {
            get
            {
                return _userSpecifiedPackageId;
            }
            set
            {
                if (value != _userSpecifiedPackageId)
                {
                    _userSpecifiedPackageId = value;
                    RaisePropertyChanged("UserSpecifiedPackageId");
                }
            }
        }

        public bool IsDownloadingPackage
        {
            get
            {
                return _isDownloadingPackage;
            }
            set
            {
                if (_isDownloadingPackage != value)
                {
                    _isDownloadingPackage = value;
                    // Each busy flag sets the cursor when its own value changes.
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsDownloadingPackage");
                }
            }
        }

        public bool IsInstallingPackage
        {
            get
            {
                return _isInstallingPackage;
            }
            set
            {
                if (_isInstallingPackage != value)
                {
                    _isInstallingPackage = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsInstallingPackage");
                }
            }
        }

        private void InitPackage()
        {
            CloseAllNotifications();

        }

        private void ThreadedDownloadPackage(Package package)
        {
            Task.Factory.StartNew(() => DownloadPackage(package))
               .ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Runs on a background task. Surrounding double quotes are stripped from the name first,
        /// so "\"C:\pkg.zip\"" becomes C:\pkg.zip. DownloadedPackage changes only after the gateway
        /// call returns.
        /// </summary>
        private void DownloadPackage(Package package)
        {
            IsDownloadingPackage = true;
            package.Name = package.Name.Trim('"');

            // Kept so that any exception inside the try, including one raised after
            // UpdateDownloadedPackage has assigned the new package, leaves the previous package in
            // place.
            var downloadedPackageBackup = DownloadedPackage;
            try
            {
                UpdateStatusNotification(NotificationType.Information, ResourceHandler.GetString("DownloadingPackage", package.Name));
                ApplicationViewModel.GatewayFactory
                    .GetPackageGateway().DownloadPackage(package);
                CloseAllNotifications();
                UpdateDownloadedPackage(package);

            }
            catch (Exception ex)
            {
                DownloadedPackage = downloadedPackageBackup;
                _log.TraceMsg(LogEventType.Error, ex, "Failed to download package {0}", package.Name);
                UpdateStatusNotification(NotificationType.Error, ResourceHandler.GetString("FailedToDownloadPackage", package.Name));
            }
            // Reached after both success and the handled failure, so the buttons become usable
            // again.
            IsDownloadingPackage = false;
        }

        /// <summary>
        /// A null or blank name shows the "no package downloaded" status. Any other name shows the
        /// package notification with an install button.
        /// </summary>
        private void UpdateDownloadedPackage(Package package)
        {
            DownloadedPackage = package;
            var name = package?.Name;
            if (String.IsNullOrWhiteSpace(name))
            {
                UpdateStatusNotification(NotificationType.Information, ResourceHandler.GetString("NoPackageDownloaded"));
            }
            else
            {
                UpdatePackageNotification(name);
            }
        }

        private void UpdateStatusNotification(NotificationType type, string message)
        {
            _notificationId = AddNotification(_notificationId, type, message, true);
        }

        private void UpdatePackageNotification(string package)
        {
            var message = ResourceHandler.GetString("DownloadedPackage");
            // The install button calls InstallDownloadedPackage with the notification it belongs
            // to.
            _notificationId = AddNotification(_notificationId, NotificationType.Information, message, package,
                ResourceHandler.GetString("InstallButtonText"), InstallDownloadedPackage);
        }

        /// <summary>
        /// Runs from the notification's button and works on the current DownloadedPackage. It
        /// returns false after both success and failure, and the finally block clears
        /// IsInstallingPackage in every case.
        /// </summary>
        private bool InstallDownloadedPackage(NotificationItem notification)
        {
            IsInstallingPackage = true;
            var audit = ApplicationViewModel.AuditLog;
            // The audit records the package name under both Package and Description.
            audit.AddInformation("Package", DownloadedPackage.Name);
            audit.AddInformation("Description", DownloadedPackage.Name);
            try
            {
                UpdateStatusNotification(NotificationType.Information, ResourceHandler.GetString("InstallingPackage", DownloadedPackage.Name));
                string localPath;
                // Matches a drive letter and colon at the start; since the dot part may repeat
                // zero times, "C:\pkgs\a.zip" matches and is used as is. Otherwise, the text after
                // the last "/" is placed in the IIS downloads directory, so "repo/packs/app.zip"
                // gives app.zip there. A name with no "/" gets index -1 + 1 = 0 and keeps the
                // whole name.
                var isLocalDrive = System.Text.RegularExpressions.Regex.IsMatch(DownloadedPackage.Name, @"^[a-zA-Z]:\.*");
                if (isLocalDrive)
                {
                    localPath = DownloadedPackage.Name;
                }
                else
                {
                    var startIndex = DownloadedPackage.Name.LastIndexOf("/", StringComparison.Ordinal) + 1;
                    var name = DownloadedPackage.Name.Substring(startIndex);
                    localPath = Path.Combine(_installationDirectories.IisDownloadsDirectory, name);
                }
                _iisManager.DeployAndDiagnose(localPath, true);
                // Success is audited before the copy. If the copy then throws, the catch also
                // writes an Error audit entry for the same operation.
                audit.Log(AuditStatus.Success, "Deploy", "UpdatePackage-Install");
                ApplicationViewModel.GatewayFactory
                        .GetPackageGateway().CopyDownloadedZipPackage(localPath);

                UpdateStatusNotification(NotificationType.Success, ResourceHandler.GetString("PackageInstalledSuccessfully", DownloadedPackage.Name));
                return false;
            }
            catch (Exception ex)
            {
                audit.Log(AuditStatus.Error, "Deploy", "UpdatePackage-Install");
                _log.TraceMsg(LogEventType.Error, ex, "Failed to install package {0}", DownloadedPackage.Name);
                UpdateStatusNotification(NotificationType.Error, ResourceHandler.GetString("FailedToInstallPackage", DownloadedPackage.Name));
                return false;
            }
            finally
            {
                IsInstallingPackage = false;
            }
        }
    }
}
