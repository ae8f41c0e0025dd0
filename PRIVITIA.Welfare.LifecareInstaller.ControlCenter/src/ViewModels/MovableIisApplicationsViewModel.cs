/*
 * Backs a WPF page that lists IIS applications which can be moved between web and intranet server
 * roles, and lets the user search, sort, export the list to a CSV file and apply the chosen
 * locations. Showing the page starts LoadIisApplications on a worker task. It asks the
 * installation history for the servers and their roles, gets the movable applications from the
 * gateway and refills the shared collection, which the grid reads through a filtered, sorted
 * default view. A move first stores the chosen roles through the gateway. On a machine with
 * movable roles it then installs or uninstalls each changed application locally and reloads the
 * list. The three busy flags drive the wait cursor and the EnableBackButton and
 * EnableUserInterface values, while one notification id is reused so that progress updates replace
 * one message.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways;
using WE.Deploy;
using WE.Deploy.Entities;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using IisApplication = PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models.IisApplication;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class MovableIisApplicationsViewModel : LccPageViewModelBase
    {
        public override string Name => "MovableIisApplications";

        /// <summary>
        /// Debounce delay for search refreshes: typing "web" quickly cancels the first two pending
        /// refreshes, so only one refresh runs, 100 ms after the last key.
        /// </summary>
        private const int RefreshDelayMs = 100;
        /// <summary>
        /// Filled by the loader's worker task and read by the view, the export and the move.
        /// </summary>
        private readonly ConcurrentObservableCollection<IisApplication> _iisApplications;
        /// <summary>
        /// Default view over _iisApplications; the search filter and the sort order are applied
        /// here, and the grid binds to it through FilteredIisApplications.
        /// </summary>
        private readonly ICollectionView _filteredIisApplications;
        /// <summary>
        /// Last known sort order, starting as Name ascending; it is copied from the view when the
        /// user sorts and put back onto the view at every load.
        /// </summary>
        private readonly SortDescriptionCollection _sortDescriptions;
        private readonly IInstallationParameters _installationParameters;
        /// <summary>
        /// Null until RegisterIisApplicationsGrid is called; it is only used to show sort arrows on
        /// matching columns.
        /// </summary>
        private DataGrid _iisApplicationsGrid;
        private bool _isLoadingIisApplications;
        private bool _isExportingIisApplicationLocations;
        private bool _isMovingIisApplications;
        private string _searchQuery;
        /// <summary>
        /// Id of the current ongoing notification, passed back to AddNotification so each status
        /// update replaces the same message; it is reset to null once a final status is shown.
        /// </summary>
        private string _notificationId;
        /// <summary>
        /// Cancels the pending debounced refresh when the search text changes again.
        /// </summary>
        private CancellationTokenSource _refreshCts;
        /// <summary>
        /// Built on first access and kept for later reads.
        /// </summary>
        private List<ComboBoxItem<IisApplicationLocation>> _locations;

        public MovableIisApplicationsViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            // Starts true so the user interface stays disabled until the first load ends; setting
            // the field directly skips the cursor change and change notification.
            _isLoadingIisApplications = true;
            _installationParameters = new InstallationParametersMeta();
            _iisApplications = new ConcurrentObservableCollection<IisApplication>();
            // The view raises CollectionChanged when it refreshes, including when the user changes
            // its sort order, which FilteredIisApplicationsChanged uses to notice a new sort.
            _filteredIisApplications = CollectionViewSource.GetDefaultView(_iisApplications);
            _filteredIisApplications.Filter = FilterIisApplications;
            _filteredIisApplications.CollectionChanged += FilteredIisApplicationsChanged;
            _refreshCts = new CancellationTokenSource();
            _sortDescriptions = new SortDescriptionCollection { new SortDescription("Name", ListSortDirection.Ascending) };
        }

        public override void OnShow()
        {
            // Clears notifications left from an earlier visit, because the list is reloaded each
            // time the page is shown.
            CloseAllNotifications();
            // The continuation runs only when the task faults, so OnTaskException sees just
            // exceptions that escape LoadIisApplications' own catch.
            Task.Factory
                .StartNew(LoadIisApplications)
                .ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Each read of the property calls CreateCommand again; the work runs on a worker task so
        /// the UI thread stays free.
        /// </summary>
        public ICommand ExportIisApplicationLocationsCommand => CreateCommand(p => { ThreadedExportIisApplicationLocations(); });

        public ICommand MoveIisApplicationsCommand => CreateCommand(p => { ThreadedMoveIisApplications(); });

        /// <summary>
        /// Choices offered for an application's location; NotApplicable is not among them, and it
        /// is the value that the move skips and the export writes as "Not moved".
        /// </summary>
        public List<ComboBoxItem<IisApplicationLocation>> Locations => _locations ?? (_locations =
                new List<ComboBoxItem<IisApplicationLocation>>
                {
                    new ComboBoxItem<IisApplicationLocation>(ResourceHandler.GetString("WebServer"), IisApplicationLocation.WebServer),
                    new ComboBoxItem<IisApplicationLocation>(ResourceHandler.GetString("IntranetServer"), IisApplicationLocation.IntranetServer),
                    new ComboBoxItem<IisApplicationLocation>(ResourceHandler.GetString("WebAndIntranetServer"), IisApplicationLocation.WebServerAndIntranetServer),
                    new ComboBoxItem<IisApplicationLocation>(ResourceHandler.GetString("NotInstalled"), IisApplicationLocation.NotInstalled),
                });

        public string SearchQuery
        {
            get { return _searchQuery; }
            set
            {
                // Skips repeated values so setting the same text schedules no refresh.
                if (value != _searchQuery)
                {
                    _searchQuery = value;
                    RaisePropertyChanged();
                    // Calls the parameterless overload, which schedules a delayed refresh, not the
                    // filter predicate.
                    FilterIisApplications();
                }
            }
        }

        public ICollectionView FilteredIisApplications => _filteredIisApplications;

        public bool IsLoadingIisApplications
        {
            get { return _isLoadingIisApplications; }
            set
            {
                if (_isLoadingIisApplications != value)
                {
                    _isLoadingIisApplications = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged();
                }
            }
        }

        public bool IsExportingIisApplicationLocations
        {
            get { return _isExportingIisApplicationLocations; }
            set
            {
                if (_isExportingIisApplicationLocations != value)
                {
                    _isExportingIisApplicationLocations = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged();
                }
            }
        }

        public bool IsMovingIisApplications
        {
            get { return _isMovingIisApplications; }
            set
            {
                if (_isMovingIisApplications != value)
                {
                    _isMovingIisApplications = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The attribute lists the properties whose changes this value follows; going back is
        /// blocked only while moving or exporting, not while loading.
        /// </summary>
        [DependsOnProperty(nameof(IsMovingIisApplications), nameof(IsExportingIisApplicationLocations))]
        public bool EnableBackButton => !IsMovingIisApplications && !IsExportingIisApplicationLocations;

        /// <summary>
        /// The page stays disabled when the list is empty, for example after a failed load, even if
        /// no work is running.
        /// </summary>
        [DependsOnProperty(nameof(IsLoadingIisApplications), nameof(IsMovingIisApplications), nameof(IsExportingIisApplicationLocations))]
        public bool EnableUserInterface => !IsLoadingIisApplications && !IsMovingIisApplications && !IsExportingIisApplicationLocations && _iisApplications.Any();

        private void LoadIisApplications()
        {
            // The flag is reset after the catch, so a failed load still re-enables the page.
            IsLoadingIisApplications = true;

            try
            {
                // Puts the saved sort order back onto the view before the rows change, on the
                // dispatcher when one exists.
                SetSortDescriptions();

                // Maps each server's safe key to the localized names of its roles; a server with
                // both flags gets two names, one with neither gets an empty list.
                IEnumerable<ServerInformation> servers = new InstallationHistoryHelper(MetaServiceUri).GetServers();
                var deploymentRolesByServerName = new Dictionary<string, IList<string>>();

                foreach (ServerInformation server in servers)
                {
                    var deploymentRoles = new List<string>();
                    if (server.ServerRole.HasFlag(ServerRole.WebServer)) deploymentRoles.Add(ResourceHandler.GetString("WebServer"));
                    if (server.ServerRole.HasFlag(ServerRole.IntranetServer)) deploymentRoles.Add(ResourceHandler.GetString("IntranetServer"));
                    // Dictionary.Add throws if two servers give the same safe key, which ends the
                    // load as a failure through the catch below.
                    deploymentRolesByServerName.Add(ConfigurationItem.SafeKey(server.Name), deploymentRoles);
                }

                var gateway = ApplicationViewModel.GatewayFactory.GetIisApplicationGateway();
                // Copied to an array so the gateway result is enumerated only once for the checks
                // below.
                IisApplication[] iisApplications = gateway.ListMovableIisApplications(deploymentRolesByServerName).ToArray();

                // Replaces earlier notifications with one warning when any application is not
                // where it should be.
                if (iisApplications.Any(a => !a.InstalledInDesiredLocation))
                {
                    CloseAllNotifications();
                    AddNotification(NotificationType.Warning, ResourceHandler.GetString("SomeIisApplicationsNotInExpectedState"));
                }

                // The collection is emptied and refilled by name, so rows from an earlier load do
                // not remain.
                _iisApplications.Clear();
                iisApplications.Where(iisApplication => _iisApplications.All(existingIisApplication => existingIisApplication.Name != iisApplication.Name)).ForEach(_iisApplications.Add);
                _iisApplications.Where(existingIisApplication => iisApplications.All(iisApplication => iisApplication.Name != existingIisApplication.Name)).ForEach(existingIisApplication => _iisApplications.Remove(existingIisApplication));
            }
            catch (Exception ex)
            {
                // Load errors go to the event log and become an error notification instead of
                // faulting the task.
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadIisApplications"));
            }

            IsLoadingIisApplications = false;
        }

        private void ThreadedExportIisApplicationLocations()
        {
            Task.Factory
                .StartNew(ExportIisApplicationLocations)
                .ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void ExportIisApplicationLocations()
        {
            CloseAllNotifications();
            // Setting the flag turns on the wait cursor and disables the back button until the
            // export ends.
            IsExportingIisApplicationLocations = true;

            try
            {
                // Ten-thousandths of a second in the timestamp keep two quick exports from sharing
                // one file name.
                var timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss.ffff");
                var logPath = Path.Combine(InstallationDirectories.LogDirectory, $"iis_application_locations_{timeStamp}.csv");
                SetExportingOngoingStatus();

                using (IDisposable minimumWorkerTime = new MinimumWorkerTime(TimeSpan.TicksPerSecond)) // 1 second
                {
                    // Semicolon-separated lines, such as "Portal; WebServer; " followed by the
                    // localized location name and ";", with InstalledRoles written through its
                    // string form.
                    var lines = new List<string> { "Name; Installed; Location;" };
                    // Reads the full collection, not the filtered view, so every application is
                    // exported whatever the search text is.
                    lines.AddRange(_iisApplications.Select(a =>
                    {
                        var sb = new StringBuilder();
                        sb.Append(a.Name + ";");
                        sb.Append(" " + a.InstalledRoles + ";");
                        switch (a.Location)
                        {
                            // NotApplicable means the user chose no new location for the row.
                            case IisApplicationLocation.NotApplicable:
                                sb.Append(" Not moved;");
                                break;
                            case IisApplicationLocation.WebServer:
                                sb.Append(" " + ResourceHandler.GetString("WebServer") + ";");
                                break;
                            case IisApplicationLocation.IntranetServer:
                                sb.Append(" " + ResourceHandler.GetString("IntranetServer") + ";");
                                break;
                            case IisApplicationLocation.WebServerAndIntranetServer:
                                sb.Append(" " + ResourceHandler.GetString("WebAndIntranetServer") + ";");
                                break;
                            case IisApplicationLocation.NotInstalled:
                                sb.Append(" " + ResourceHandler.GetString("NotInstalled") + ";");
                                break;
                            // An unknown location still writes an empty field, so every line keeps
                            // three columns.
                            default:
                                sb.Append(";");
                                break;
                        }
                        return sb.ToString();
                    }));
                    File.WriteAllLines(logPath, lines);
                }

                // The file path goes to the notification so the user can open the exported file
                // from it.
                SetExportCompletionStatus(true, logPath);
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);
                // On failure no path is passed, so the notification has no open button.
                SetExportCompletionStatus(false);
            }

            FlashApplicationWindow();
            // Cleared last so the back button comes back only after the final notification is
            // shown.
            IsExportingIisApplicationLocations = false;
        }

        private void ThreadedMoveIisApplications()
        {
            Task.Factory
                .StartNew(MoveIisApplications)
                .ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void MoveIisApplications()
        {
            CloseAllNotifications();
            // Setting the flag turns on the wait cursor and disables the page until the move and
            // the following reload finish.
            IsMovingIisApplications = true;

            try
            {
                // Stays true unless an install or uninstall fails; skipped applications do not
                // change it.
                bool success = true;
                string logPath = null;

                using (IDisposable minimumWorkerTime = new MinimumWorkerTime(TimeSpan.TicksPerSecond)) // 1 second
                {
                    // Every row with a chosen location is included, NotInstalled too; rows left at
                    // NotApplicable are not changed.
                    var movedIisApplications = _iisApplications.Where(a => a.Location != IisApplicationLocation.NotApplicable).ToList();
                    // The chosen roles are stored for all moved applications before any local
                    // work, so they are kept even when this machine needs no changes.
                    ApplicationViewModel.GatewayFactory.GetIisApplicationGateway().SetOverrideRoles(movedIisApplications);

                    // Roles of this machine from its installation parameters; without a movable
                    // role, no local work is done and logPath stays null.
                    var deploymentRoles = InstallationParametersUtil.GetServerRole(_installationParameters).GetDeploymentRoles().ToList();
                    if (deploymentRoles.FilterMovableRoles().Any())
                    {
                        ILog log = GetLog();
                        logPath = log.LogPath;

                        LicenseHandler licenseHandler = new LicenseHandler(ConfigurationManager.Instance, InstallationInformation.LevelString, DiskLicensePackageUri);
                        IisManager iisManager = new IisManager(ApplicationViewModel.ExecutionContext, log, ConfigurationManager.Instance, InstallationParameters, InstallationDirectories, licenseHandler, SubSystem.IisApplicationManagement, InstallationDirectories.IisDownloadsDirectory);

                        // Drives the "3/7" progress text shown in the ongoing notification.
                        int currentPosition = 0, totalPositions = movedIisApplications.Count;
                        foreach (IisApplication iisApplication in movedIisApplications)
                        {
                            currentPosition++;

                            // A missing source file gives a warning and skips the application
                            // without marking the move as failed.
                            if (!File.Exists(GetIisApplicationSourcePath(iisApplication)))
                            {
                                var message = ResourceHandler.GetString("SkippingIisApplicationsBecauseSourceFileIsMissing", iisApplication.Name, iisApplication.Source);
                                AddNotification(NotificationType.Warning, message);
                                log.TraceMsg(LogEventType.Debug, message);
                            }
                            else if (ShouldBeInstalledHere(deploymentRoles, iisApplication))
                            {
                                // Chosen when this machine's roles overlap the roles of the chosen
                                // location; otherwise the application is removed from this
                                // machine.
                                SetCurrentStatus(ResourceHandler.GetString("InstallingIisApplication", iisApplication.Name), currentPosition, totalPositions);
                                // One failure does not stop the loop; the remaining applications
                                // are still handled.
                                if (!InstallIisApplication(iisManager, iisApplication, log)) success = false;
                            }
                            else
                            {
                                SetCurrentStatus(ResourceHandler.GetString("UninstallingIisApplication", iisApplication.Name), currentPosition, totalPositions);
                                if (!UninstallIisApplication(iisManager, iisApplication, log)) success = false;
                            }
                        }
                    }
                }

                // On success no button is shown; on failure the log path offers an open button.
                SetCompletionStatus(success, logPath);
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);
                // An unexpected exception ends the whole move as a failure without a log link.
                SetCompletionStatus(false);
            }

            FlashApplicationWindow();
            IsMovingIisApplications = false;
            // Reloads the list on this same worker task so rows show the new locations.
            LoadIisApplications();
        }

        /// <summary>
        /// Maps the location to role names and returns true when any of them matches this machine's
        /// deployment roles.
        /// </summary>
        private static bool ShouldBeInstalledHere(IEnumerable<string> deploymentRoles, IisApplication iisApplication)
        {
            var expectedRoles = IisApplicationGateway.Map(iisApplication.Location);
            return deploymentRoles.MatchingRoles(expectedRoles).Any();
        }

        /// <summary>
        /// Errors are caught here and returned as false, so the caller only marks the move as
        /// failed and carries on.
        /// </summary>
        private bool InstallIisApplication(IIisManager iisManager, IisApplication iisApplication, ILog log)
        {
            IAuditLog auditLog = ApplicationViewModel.AuditLog;
            // Adds the package name as detail to the audit entries written below.
            auditLog.AddInformation("Package", iisApplication.Name);

            try
            {
                var zipSourcePath = GetIisApplicationZipSourcePath(iisApplication);
                // Checks use the zip path, but deployment uses the source path, which may be the
                // package XML itself.
                if (!iisManager.IsInstalled(zipSourcePath) || !iisManager.IsDiagnosed(zipSourcePath))
                {
                    iisManager.DeployAndDiagnose(GetIisApplicationSourcePath(iisApplication), true);
                    auditLog.Log(AuditStatus.Success, "Deploy", "MoveIisApplication-Install");
                }
                else log.TraceMsg(LogEventType.Information, "Already installed {0}", iisApplication.Name);

                // Also true when the application was already installed and diagnosed and nothing
                // was done.
                return true;
            }
            catch (Exception ex)
            {
                // The failure is audited and logged with the exception, then reported as false.
                auditLog.Log(AuditStatus.Failed, "Deploy", "MoveIisApplication-Install");
                log.TraceMsg(LogEventType.Error, ex, "Failed to install {0}", iisApplication.Name);
                return false;
            }
        }

        private bool UninstallIisApplication(IIisManager iisManager, IisApplication iisApplication, ILog log)
        {
            IAuditLog auditLog = ApplicationViewModel.AuditLog;
            auditLog.AddInformation("Package", iisApplication.Name);

            try
            {
                // Removal is keyed by the zip path, the same path that the install checks use.
                var zipSourcePath = GetIisApplicationZipSourcePath(iisApplication);
                iisManager.Remove(zipSourcePath);
                auditLog.Log(AuditStatus.Success, "Deploy", "MoveIisApplication-Uninstall");
                return true;
            }
            catch (Exception ex)
            {
                auditLog.Log(AuditStatus.Failed, "Deploy", "MoveIisApplication-Uninstall");
                log.TraceMsg(LogEventType.Error, ex, "Failed to uninstall {0}", iisApplication.Name);
                return false;
            }
        }

        /// <summary>
        /// A source that is not an XML file is the package file itself. For an XML manifest, the
        /// application whose file name equals "&lt;Name&gt;.zip" is found, ignoring case: Name
        /// "Portal" with SourcePath "apps" gives the applications directory plus "apps\Portal.zip".
        /// No match throws.
        /// </summary>
        private string GetIisApplicationZipSourcePath(IisApplication iisApplication)
        {
            if (!iisApplication.Source.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase)) return GetIisApplicationSourcePath(iisApplication);
            var zipName = $"{iisApplication.Name}.zip";
            var packageFileName = Path.GetFileName(iisApplication.Source);
            using (Stream packageXmlStream = new FilePackageRepository(InstallationDirectories.IisApplicationsDirectory).GetPackageStream(packageFileName))
            {
                PackageApplication packageApplication = WE.Deploy.Entities.XmlSerialization.PackageXmlReader.Parse(packageXmlStream, iisApplication.Source).Applications.FirstOrDefault(a =>
                {
                    var fileName = Path.GetFileName(a.File);
                    return !string.IsNullOrWhiteSpace(fileName) && 
                           fileName.Equals(zipName, StringComparison.InvariantCultureIgnoreCase);
                });
                // A null SourcePath becomes empty, and Path.Combine skips empty parts, giving the
                // zip directly under the applications directory.
                if (packageApplication != null) return Path.Combine(InstallationDirectories.IisApplicationsDirectory, packageApplication.SourcePath?? string.Empty, zipName);
            }

            throw new Exception("Invalid package xml");
        }

        /// <summary>
        /// Path.Combine returns Source unchanged when it is a rooted path.
        /// </summary>
        private string GetIisApplicationSourcePath(IisApplication iisApplication) => Path.Combine(InstallationDirectories.IisApplicationsDirectory, iisApplication.Source);

        private void SetExportingOngoingStatus()
        {
            var status = ResourceHandler.GetString("ExportingIisApplicationLocations");
            // Reuses the current id so repeated calls update one message; Status is cleared
            // because the export has no item counter.
            _notificationId = AddNotification(_notificationId, NotificationType.Ongoing, status, true);
            GetNotification(_notificationId).Status = null;
        }

        private void SetExportCompletionStatus(bool success, string logPath = null)
        {
            var type = success ? NotificationType.Complete : NotificationType.Error;
            var description = success
                ? ResourceHandler.GetString("IisApplicationLocationsExportedSuccessfully")
                : ResourceHandler.GetString("FailedToExportIisApplicationLocations");

            // Without a path the notification is plain; with one it gets a button that opens the
            // exported file.
            if (string.IsNullOrWhiteSpace(logPath)) AddNotification(_notificationId, type, description, false);
            else
            {
                var openLogButtonText = ResourceHandler.GetString("OpenLogButtonText");
                AddNotification(_notificationId, type, description, openLogButtonText, notification => OpenLog(logPath));
            }

            // Reset so the next operation starts a new notification.
            _notificationId = null;
        }

        private void SetCurrentStatus(string status, int currentItem, int itemCount)
        {
            // The status text and "current/total" counter replace those of the previous item in
            // the same notification.
            _notificationId = AddNotification(_notificationId, NotificationType.Ongoing, status, true);
            GetNotification(_notificationId).Status = $"{currentItem}/{itemCount}";
        }

        private void SetCompletionStatus(bool success, string logPath = null)
        {
            var type = success ? NotificationType.Complete : NotificationType.Error;
            var description = success ? ResourceHandler.GetString("IisApplicationsMovedSuccessfully") : ResourceHandler.GetString("FailedToMoveIisApplications");

            // Only a failure with a log path gets the open log button; success never shows it.
            if (success || string.IsNullOrWhiteSpace(logPath)) AddNotification(_notificationId, type, description, false);
            else
            {
                var openLogButtonText = ResourceHandler.GetString("OpenLogButtonText");
                AddNotification(_notificationId, type, description, openLogButtonText, notification => OpenLog(logPath));
            }

            _notificationId = null;
        }

        private static bool OpenLog(string logPath)
        {
            // Process.Start opens the path with the program the system links to its file type.
            Process.Start(logPath);
            return false;
        }

        private ILog GetLog()
        {
            // Each move gets its own timestamped log file in the log directory.
            var timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss.ffff");
            var fileName = $"iis_applications_{timeStamp}";
            return new Log(LogEventType.Information, InstallationDirectories.LogDirectory, fileName);
        }

        private bool FilterIisApplications(object o)
        {
            // Rows that are not IisApplication objects are hidden; an empty query shows all rows;
            // otherwise the name must contain the query, ignoring case.
            if (!(o is IisApplication iisApplication)) return false;
            if (string.IsNullOrEmpty(SearchQuery)) return true;
            return iisApplication.Name.Contains(SearchQuery, StringComparison.InvariantCultureIgnoreCase);
        }

        private void FilteredIisApplicationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the first sort description is compared; when the user changes the sort column
            // or direction, the view's order is saved for the next load.
            if (_filteredIisApplications.SortDescriptions.Any())
            {
                var sortDescription = _sortDescriptions[0];
                var newSortDescription = _filteredIisApplications.SortDescriptions[0];
                if (sortDescription.PropertyName != newSortDescription.PropertyName ||
                    sortDescription.Direction != newSortDescription.Direction) UpdateSavedSortDescriptions();
            }
        }

        private void FilterIisApplications()
        {
            // Cancels the pending refresh; the token also stops a task that has not started yet.
            _refreshCts.Cancel();
            _refreshCts = new CancellationTokenSource();
            var ct = _refreshCts.Token;

            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(RefreshDelayMs);
                // Checked after the delay so a newer keystroke's cancel drops this refresh.
                ct.ThrowIfCancellationRequested();
                // The view must be refreshed on the UI thread; without a running application
                // nothing is refreshed.
                Application.Current?.Dispatcher?.Invoke(() => { _filteredIisApplications.Refresh(); });
            }, _refreshCts.Token);
        }

        private void UpdateSavedSortDescriptions()
        {
            // Saved at background priority on the dispatcher; without an application the copy runs
            // directly on the calling thread.
            if (Application.Current != null) Application.Current?.Dispatcher?.Invoke(SaveSortDirections, System.Windows.Threading.DispatcherPriority.Background);
            else SaveSortDirections();
        }

        private void SaveSortDirections()
        {
            // Replaces the saved order with a copy of the view's current sort descriptions.
            _sortDescriptions.Clear();
            foreach (SortDescription sortDescription in _filteredIisApplications.SortDescriptions)
                _sortDescriptions.Add(sortDescription);
        }

        private void SetSortDescriptions()
        {
            // Sort changes go through the dispatcher because this is called from the loader's
            // worker task.
            if (Application.Current != null) Application.Current?.Dispatcher?.Invoke(SetCollectionViewSortDescriptions, System.Windows.Threading.DispatcherPriority.Background);
            else SetCollectionViewSortDescriptions();
        }

        private void SetCollectionViewSortDescriptions()
        {
            // Replaces the view's sort order and sets each matching grid column's arrow so the
            // headers show the restored order.
            _filteredIisApplications.SortDescriptions.Clear();
            foreach (SortDescription sortDescription in _sortDescriptions)
            {
                _filteredIisApplications.SortDescriptions.Add(sortDescription);
                if (_iisApplicationsGrid != null)
                    foreach (DataGridColumn column in _iisApplicationsGrid.Columns)
                        if (column.SortMemberPath == sortDescription.PropertyName)
                            column.SortDirection = sortDescription.Direction;
            }

            // Refreshes so the restored order takes effect at once.
            _filteredIisApplications.Refresh();
        }

        /// <summary>
        /// Called by the page's view so restored sort orders can show on the grid headers.
        /// </summary>
        public void RegisterIisApplicationsGrid(DataGrid iisApplicationsGrid)
        {
            _iisApplicationsGrid = iisApplicationsGrid;
        }
    }
}
