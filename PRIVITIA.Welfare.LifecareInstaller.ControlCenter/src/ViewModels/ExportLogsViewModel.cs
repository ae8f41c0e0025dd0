/*
 * Exports one month of log items of a chosen log type to a directory on disk, with an option to
 * delete the exported items from their source. Showing the page fills the log type list on a
 * background task, based on which domain subsystems the installation has enabled. The export
 * command also runs on a background task and hands the work to a log handler that reads from TSS
 * or from SQL. While it runs, the active handler is kept in a shared field so the Cancel button on
 * the status notification can stop it. For the ElderlyCare type, a batch job is also posted to a
 * web API after the file export. An IDataErrorInfo implementation checks the directory, log type,
 * month and separator, and IsValid combines these checks.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using WE.Api.Client.Handlers;
using WE.Api.Client.Providers.AccessToken;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class ExportLogsViewModel : LccPageViewModelBase, IDataErrorInfo, IProvider<IExecutionContext>
    {
        /// <summary>
        /// Each value is both the key stored in the combo box item and the resource key looked up
        /// for its display text; ExportLogAsync switches on the same values.
        /// </summary>
        private const string LogTypeTss = "TssLog";
        private const string LogTypePopulation = "PccLogPopulation";
        private const string LogTypeEducation = "PccLogEducation";
        private const string LogTypeFamilyCare = "PccLogFamilyCare";
        private const string LogTypeElderlyCare = "PccLogElderlyCare";
        private const string LogTypeActivityLog = "ActivityLog";

        /// <summary>
        /// Filled by InitLogTypes from a background task; IDataErrorInfo checks SelectedLogType
        /// against it.
        /// </summary>
        private readonly ConcurrentObservableCollection<ComboBoxItem<string>> _logTypeList;

        private string _selectedLogType;
        private bool _isExportingLog;
        private bool _isLoadingLogTypes;
        private DateTime _selectedYearMonth;
        private string _exportDirectory;
        private bool _deleteLogItems;
        private string _notificationId;
        /// <summary>
        /// Holds the handler only while one of the Export* methods runs, and is set back to null in
        /// their finally blocks; CancelExportLog treats null as nothing to cancel.
        /// </summary>
        private IClassicLogHandler _logHandler;
        /// <summary>
        /// Passed to every log handler; validation rejects an empty value.
        /// </summary>
        private string _logSeparator;

        public ConcurrentObservableCollection<ComboBoxItem<string>> LogTypeList
        {
            get { return _logTypeList; }
        }

        /// <summary>
        /// Used when no export directory has been saved, and exempt from the existence check in
        /// ValidateDirectory.
        /// </summary>
        private string DefaultExportDirectory { get { return Path.Combine(InstallationDirectories.TargetDirectory, @"LogFiles\"); } }
        public override string Name { get { return "ExportLogs"; } }

        public ExportLogsViewModel(ApplicationViewModel applicationViewModel)
            : base(applicationViewModel)
        {
            _logTypeList = new ConcurrentObservableCollection<ComboBoxItem<string>>();

            var now = DateTime.Now;
            // Defaults to the first day of the previous month. In January, AddMonths(-1) rolls
            // back to December of the previous year.
            _selectedYearMonth = new DateTime(now.Year, now.Month, 1).AddMonths(-1);
            _logSeparator = "$@@$";
        }

        public override void OnShow()
        {
            // Runs off the calling thread so the page can appear while the list loads; a faulted
            // task is passed to OnTaskException.
            Task.Factory.StartNew(InitLogTypes)
                .ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        [DependsOnProperty("IsExportingLog")]
        public bool EnableBackButton
        {
            get { return !IsExportingLog; }
        }

        [DependsOnProperty("IsLoadingLogTypes", "IsExportingLog")]
        public bool EnableUserInterface
        {
            get { return !IsLoadingLogTypes && !IsExportingLog; }
        }

        [DependsOnProperty("SelectedYearMonth")]
        public string YearMonthString
        {
            // Gives six digits, year then zero-padded month. This string is passed to every log
            // handler and parsed back in ExportBusinessLog.
            get { return SelectedYearMonth.ToString("yyyyMM", CultureInfo.InvariantCulture); }
        }

        public DateTime SelectedYearMonth
        {
            get { return _selectedYearMonth; }
            set
            {
                if (_selectedYearMonth != value)
                {
                    _selectedYearMonth = value;
                    RaisePropertyChanged("SelectedYearMonth");
                }
            }
        }

        public string ExportDirectory
        {
            get
            {
                return _exportDirectory;
            }
            set
            {
                if (_exportDirectory != value)
                {
                    _exportDirectory = value;
                    RaisePropertyChanged("ExportDirectory");
                }
            }
        }

        public bool DeleteLogItems
        {
            get
            {
                return _deleteLogItems;
            }
            set
            {
                if (_deleteLogItems != value)
                {
                    _deleteLogItems = value;
                    RaisePropertyChanged("DeleteLogItems");
                }
            }
        }

        public bool IsLoadingLogTypes
        {
            get { return _isLoadingLogTypes; }
            set
            {
                if (_isLoadingLogTypes != value)
                {
                    _isLoadingLogTypes = value;
                    // Shows a wait cursor while loading; passing null restores the normal cursor.
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsLoadingLogTypes");
                }
            }
        }

        public bool IsExportingLog
        {
            get { return _isExportingLog; }
            set
            {
                if (_isExportingLog != value)
                {
                    _isExportingLog = value;
                    // Shows a wait cursor while exporting, as IsLoadingLogTypes does.
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsExportingLog");
                }
            }
        }

        public string SelectedLogType
        {
            get
            {
                return _selectedLogType;
            }
            set
            {
                if (value != _selectedLogType)
                {
                    _selectedLogType = value;
                    RaisePropertyChanged("SelectedLogType");
                }
            }
        }

        public string LogSeparator
        {
            get { return _logSeparator; }
            set
            {
                if (_logSeparator != value)
                {
                    _logSeparator = value;
                    RaisePropertyChanged("LogSeparator");
                }
            }
        }

        private void InitLogTypes()
        {
            // Clears any messages left over from an earlier visit to the page before the list is
            // rebuilt.
            CloseAllNotifications();

            IsLoadingLogTypes = true;
            try
            {
                // Restores the directory saved by the last export, or the default LogFiles folder
                // under the target directory.
                ExportDirectory = InstallationParameters.GetValue("ExportLogDirectory", DefaultExportDirectory);
                SelectedLogType = string.Empty;
                _logTypeList.Clear();

                // TSS and activity logs are always offered; the other types depend on enabled
                // subsystems.
                _logTypeList.Add(new ComboBoxItem<string>(ResourceHandler.GetString(LogTypeTss), LogTypeTss));
                _logTypeList.Add(new ComboBoxItem<string>(ResourceHandler.GetString(LogTypeActivityLog), LogTypeActivityLog));

                // Population covers both Administration and Planning; ExportLogAsync picks between
                // them by country code.
                if (InstallationParameters.IsEnabledDomain(TssDomainId, SubSystem.Administration)
                 || InstallationParameters.IsEnabledDomain(TssDomainId, SubSystem.Planning))
                {
                    _logTypeList.Add(new ComboBoxItem<string>(ResourceHandler.GetString(LogTypePopulation), LogTypePopulation));
                }
                if (InstallationParameters.IsEnabledDomain(TssDomainId, SubSystem.FamilyCare))
                {
                    _logTypeList.Add(new ComboBoxItem<string>(ResourceHandler.GetString(LogTypeFamilyCare), LogTypeFamilyCare));
                }
                if (InstallationParameters.IsEnabledDomain(TssDomainId, SubSystem.ElderlyCare))
                {
                    _logTypeList.Add(new ComboBoxItem<string>(ResourceHandler.GetString(LogTypeElderlyCare), LogTypeElderlyCare));
                }
                if (InstallationParameters.IsEnabledDomain(TssDomainId, SubSystem.Education))
                {
                    _logTypeList.Add(new ComboBoxItem<string>(ResourceHandler.GetString(LogTypeEducation), LogTypeEducation));
                }
                    
                // Selects the first entry, or an empty string when the list is empty; an empty
                // selection fails validation.
                SelectedLogType = LogTypeList.FirstOrDefault()?.Value ?? string.Empty;
            }
            catch (Exception ex)
            {
                // On failure the selection is cleared so that IsValid stays false, and the error
                // is logged and shown.
                SelectedLogType = string.Empty;
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadLogTypes"));
            }
            // Not in a finally block, but the catch above handles every Exception, so the flag is
            // still reset after a load failure.
            IsLoadingLogTypes = false;
        }

        public ICommand ChooseExportDirectoryCommand
        {
            get { return CreateCommand(p => ChooseExportDirectory()); }
        }

        private void ChooseExportDirectory()
        {
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog()
            {
                RootFolder = Environment.SpecialFolder.MyComputer,
                SelectedPath = ExportDirectory,
            };
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExportDirectory = folderBrowserDialog.SelectedPath;
            }
        }

        public ICommand ExportLogCommand
        {
            get
            {
                return CreateCommand(p =>
                {
                    // Starts the export without blocking the command; errors are reported through
                    // notifications and OnTaskException.
                    ThreadedExportLog();
                }, null);
            }
        }

        private void ThreadedExportLog()
        {
            Task.Run(ExportLogAsync)
                .ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task ExportLogAsync()
        {
            CloseAllNotifications();
            IsExportingLog = true;

            try
            {
                ShowCurrentStatus(ResourceHandler.GetString("PreparingExport"));

                // The directory is saved before the export starts, so it is kept even if the
                // export fails.
                InstallationParameters.AddValue("ExportLogDirectory", ExportDirectory);
                InstallationParameters.Save();

                int numberOfExportRows;
                switch (SelectedLogType)
                {
                    case LogTypeTss:
                        numberOfExportRows = ExportTssLog();
                        break;
                    case LogTypePopulation:
                        // A country code of "se", compared without regard to case, uses
                        // Administration; any other code uses Planning.
                        numberOfExportRows = ExportPccLog(CountryCode.Equals("se", StringComparison.InvariantCultureIgnoreCase) ? SubSystem.Administration : SubSystem.Planning);
                        break;
                    case LogTypeFamilyCare:
                        numberOfExportRows = ExportPccLog(SubSystem.FamilyCare);
                        break;
                    case LogTypeElderlyCare:
                        numberOfExportRows = ExportPccLog(SubSystem.ElderlyCare);
                        // The business log batch job is queued after the file export. Its outcome
                        // does not change numberOfExportRows, but an HTTP failure throws and leads
                        // to the error notification.
                        await ExportBusinessLog(BusinessLogSubSystem.ElderlyCare).ConfigureAwait(false);
                        break;
                    case LogTypeEducation:
                        numberOfExportRows = ExportPccLog(SubSystem.Education);
                        break;
                    case LogTypeActivityLog:
                        numberOfExportRows = ExportActivityLog();
                        break;
                    default:
                        // An unknown or empty selection ends here and is reported by the catch
                        // below as a failed export.
                        throw new Exception("Invalid log type");
                }

                HideCurrentStatus();

                // A count of zero gives an information notice instead of a success message. The
                // success text depends on whether items were also deleted.
                if (numberOfExportRows > 0)
                {
                    AddNotification(NotificationType.Success,
                    DeleteLogItems
                        ? ResourceHandler.GetString("CountLogItemsHasBeenSuccessfullyExportedAndDeleted", numberOfExportRows)
                        : ResourceHandler.GetString("CountLogItemsHasBeenSuccessfullyExported", numberOfExportRows)
                    );
                }
                else
                {
                    AddNotification(NotificationType.Information, ResourceHandler.GetString("NoLogItemsHasBeenExported"));
                }
            }
            catch (Exception ex)
            {
                HideCurrentStatus();
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToExportLogItems"));
            }
            // Runs after both success and failure because every Exception is caught above; this
            // turns the UI back on.
            IsExportingLog = false;
        }

        private int ExportActivityLog()
        {
            try
            {
                // Builds fixed activity log settings; the database is then found through the
                // product code it holds.
                var logInformation = CreateActivityLogInformation(InstallationParameters, TssDomainId);

                var databaseSettingsRepository = DatabaseSettingsRepository.Create(logInformation.ProductCode, MetaDomainId);
                var databaseConfiguration = databaseSettingsRepository.GetInstallationDatabaseConfiguration();
                using (var sqlConnectionManager = new SqlConnectionManager(databaseConfiguration.DataSource, databaseConfiguration.Name, databaseConfiguration.UserId, databaseConfiguration.UserPassword))
                {
                    // SetExportLogStatus is passed as the progress callback, and the handler is
                    // stored so a cancel request can reach it.
                    _logHandler = new ActivityLogHandler(sqlConnectionManager, logInformation.ProductCode, LogSeparator, SetExportLogStatus);
                    // Relative parts are resolved against the process's current directory before
                    // the path is handed over.
                    var exportFilePath = Path.GetFullPath(ExportDirectory);
                    return _logHandler.Export(YearMonthString, exportFilePath, DeleteLogItems);
                }
            }
            finally { _logHandler = null; }
        }

        private async Task ExportBusinessLog(BusinessLogSubSystem subSystem)
        {
            // Both feature flags must be read as true. If TryGetBool cannot read a key, the out
            // value stays false and no job is sent.
            var configReader = ConfigurationManager.GetReader(MetaDomainId);
            configReader.TryGetBool("Common.Features.WE_BusinessLog", out var isBusinessLogFeatureActive);
            configReader.TryGetBool("Common.Features.WE_Batch", out var isBatchFeatureActive);
            if (!isBusinessLogFeatureActive || !isBatchFeatureActive)
            {
                return;
            }

            // Builds the endpoint from configuration using a configured URI key.
            var url = configReader.GetUri("mak://we_batch_service_api/api/v1/jobs");

            const string jobName = "WE_BusinessLog_ExportLogsBatch";
            var enqueuedAt = DateTime.UtcNow;
            var parameters = new[]
            {
                new KeyValuePair<string, string>("subSystem", subSystem.ToString()),
                new KeyValuePair<string, string>("format", "Csv"),
                new KeyValuePair<string, string>("deleteAfterExport", DeleteLogItems.ToString()),
                new KeyValuePair<string, string>("includeProperties", true.ToString()),
                new KeyValuePair<string, string>("dateToUtc", DateTime.ParseExact(YearMonthString, "yyyyMM", CultureInfo.InvariantCulture).AddMonths(1).AddTicks(-1).ToString("O")),
            };
            // The anonymous type gives the JSON properties jobName, enqueuedAt and parameters.
            // With default options, each KeyValuePair is written as an object with Key and Value
            // properties.
            var message = JsonSerializer.Serialize(new
            {
                jobName,
                enqueuedAt,
                parameters
            }, new JsonSerializerOptions());

            using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, url))
            using (var client = CreateBatchApiClient())
            {
                requestMessage.Content = new StringContent(message, Encoding.UTF8, "application/json");
                // A non-success status throws from EnsureSuccessStatusCode; ExportLogAsync catches
                // it.
                using (var responseMessage = await client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    responseMessage.EnsureSuccessStatusCode();
                }
            }
        }

        private HttpClient CreateBatchApiClient()
        {
            // This view model is passed as the execution context provider to both the token
            // provider and the domain handler; Get supplies the context from ApplicationViewModel.
            var accessTokenProvider = new AccessTokenProvider(this, ConfigurationManager.ApplicationKey, TimeSpan.FromMinutes(20), properties: s => AccessTokenProvider.JwtPropertiesProvider(s));
            return HttpClientFactory.Create(
                new AccessTokenHandler(accessTokenProvider, true),
                new DomainHandler(this),
                new UserAgentHandler(ConfigurationManager.ApplicationKey),
                new WE.Api.Client.Handlers.ApiFaultHandler()
            );
        }

        /// <summary>
        /// Lets the API client handlers read the current execution context through this view model.
        /// </summary>
        public IExecutionContext Get() => this.ApplicationViewModel.ExecutionContext;

        private int ExportTssLog()
        {
            try
            {
                // Uses the configured name server to find TSS, and takes the first address
                // returned.
                var nameService = new NameService(new[] { new TnsServerAddress { Address = NameServer } });
                var serverInfo = nameService.Lookup("tss", string.Empty).FirstOrDefault();
                if (serverInfo != null)
                {
                    using (var securityService = new SecurityService(serverInfo.ServiceAddress.Host, serverInfo.ServiceAddress.Port, TssDomainId))
                    {
                        try
                        {
                            // Each failure is rethrown with a message that names the failing step,
                            // connect or role activation; the message is logged by ExportLogAsync.
                            securityService.Connect(Login, TssPassword);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Failed to connect to TSS");
                        }

                        try
                        {
                            securityService.ActivateRole(TssRole);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Failed to activate role " + TssRole + ".");
                        }

                        // The handler exports through the connected security service and reports
                        // each month through SetExportLogStatus.
                        _logHandler = new TssLogHandler(securityService, LogSeparator, SetExportLogStatus);
                        var exportFilePath = Path.GetFullPath(ExportDirectory);
                        return _logHandler.Export(YearMonthString, exportFilePath, DeleteLogItems);
                    }
                }
                else
                {
                    throw new Exception("ExportTssLog error, Nameservice lookup to tss failed");
                }

            }
            finally { _logHandler = null; }
        }

        private int ExportPccLog(SubSystem subSystem)
        {
            try
            {
                // Maps the subsystem to its product code and log table, and reads the database and
                // schema from the installation parameters.
                var logInformation = CreatePccLogInformation(InstallationParameters, TssDomainId, subSystem);

                // Database connection settings are looked up by product code, so each subsystem
                // exports from its own database.
                var databaseSettingsRepository = DatabaseSettingsRepository.Create(logInformation.ProductCode, MetaDomainId);
                var databaseConfiguration = databaseSettingsRepository.GetInstallationDatabaseConfiguration();
                using (var sqlConnectionManager = new SqlConnectionManager(databaseConfiguration.DataSource, databaseConfiguration.Name, databaseConfiguration.UserId, databaseConfiguration.UserPassword))
                {
                    _logHandler = new PccLogHandler(sqlConnectionManager, logInformation, TssDomainId, LogSeparator, SetExportLogStatus);
                    var exportFilePath = Path.GetFullPath(ExportDirectory);
                    return _logHandler.Export(YearMonthString, exportFilePath, DeleteLogItems);
                }
            }
            finally { _logHandler = null; }
        }

        /// <summary>
        /// Each supported subsystem has a fixed product code and log table. Database and schema
        /// come from the domain values for that subsystem, with an empty string as the fallback.
        /// Any other subsystem returns null.
        /// </summary>
        public static PccLogInformation CreatePccLogInformation(IInstallationParameters installationParameters, string tssDomainId, SubSystem subSystem)
        {
            var installationDatabase = installationParameters.GetDomainValue(tssDomainId, subSystem, "Database", "");
            var installationSchemaOwner = installationParameters.GetDomainValue(tssDomainId, subSystem, "TableOwner", "");
            switch (subSystem)
            {
                case SubSystem.Administration:
                    return new PccLogInformation
                    {
                        Database = installationDatabase,
                        Schema = installationSchemaOwner,
                        ProductCode = "KI0",
                        LogTable = "KI0P0LGG",
                    };
                case SubSystem.Planning:
                    return new PccLogInformation
                    {
                        Database = installationDatabase,
                        Schema = installationSchemaOwner,
                        ProductCode = "KIF",
                        LogTable = "KIFP0LOG",
                    };
                case SubSystem.FamilyCare:
                    return new PccLogInformation
                    {
                        Database = installationDatabase,
                        Schema = installationSchemaOwner,
                        ProductCode = "LD0",
                        LogTable = "LD0P0LOG",
                    };
                case SubSystem.Education:
                    return new PccLogInformation
                    {
                        Database = installationDatabase,
                        Schema = installationSchemaOwner,
                        ProductCode = "KJ1",
                        LogTable = "PCCP0LOG",
                    };
                case SubSystem.ElderlyCare:
                    return new PccLogInformation
                    {
                        Database = installationDatabase,
                        Schema = installationSchemaOwner,
                        ProductCode = "KQ0",
                        LogTable = "KQ0P0LOG",
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns fixed values with an empty database and schema; the product code is the activity
        /// log type key.
        /// </summary>
        public static PccLogInformation CreateActivityLogInformation(IInstallationParameters installationParameters, string tssDomainId)
        {
            string installationDatabase = "";
            string installationSchemaOwner = "";

            return new PccLogInformation
            {
                Database = installationDatabase,
                Schema = installationSchemaOwner,
                ProductCode = LogTypeActivityLog,
                LogTable = "ActivityLogs",
            };
        }

        /// <summary>
        /// Called when Cancel is pressed on the status notification. Returns false when no handler
        /// is running; otherwise it changes the message to show that cancelling has started and
        /// asks the handler to stop.
        /// </summary>
        private bool CancelExportLog(NotificationItem notification)
        {
            if (_logHandler == null)
            {
                return false;
            }

            notification.Message = ResourceHandler.GetString("CancellingExport");
            _logHandler.Cancel();

            return true;
        }

        private void SetExportLogStatus(int year, int month)
        {
            // The month name always uses en-GB, whatever the UI culture is. A month outside 1 to
            // 12 makes the DateTime constructor throw.
            var culture = new CultureInfo("en-GB");
            var dateTime = new DateTime(year, month, 1);
            string status = ResourceHandler.GetString("ExportingLogItemsFromMonthYear", dateTime.ToString("MMMM", culture), year);
            ShowCurrentStatus(status);
        }

        private void ShowCurrentStatus(string status)
        {
            // The first status call creates the notification with a Cancel button wired to
            // CancelExportLog; later calls only change its text.
            if (string.IsNullOrWhiteSpace(_notificationId))
            {
                _notificationId = AddNotification(NotificationType.Information, status, ResourceHandler.GetString("CancelButtonText"), CancelExportLog);
            }
            else
            {
                GetNotification(_notificationId).Message = status;
            }
        }

        private void HideCurrentStatus()
        {
            CloseNotification(_notificationId);
            // Clearing the id makes the next export create a new notification.
            _notificationId = null;
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Combines the busy flags with every property check, so the export command is only valid
        /// when idle and all inputs pass.
        /// </summary>
        [DependsOnProperty("IsLoadingLogTypes", "IsExportingLog", "ExportDirectory", "SelectedLogType", "SelectedYearMonth", "LogTypeList", "LogSeparator")]
        public bool IsValid
        {
            get
            {
                return !IsLoadingLogTypes
                    && !IsExportingLog
                    && IsValidProperty("ExportDirectory")
                    && IsValidProperty("SelectedLogType")
                    && IsValidProperty("SelectedYearMonth")
                    && IsValidProperty("LogSeparator");
            }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // Returns null for a valid value or for any name not listed here, and an error
                // message otherwise.
                switch (propertyName)
                {
                    case "ExportDirectory":
                        return ValidateDirectory(ExportDirectory);
                    case "LogTypeList":
                    case "SelectedLogType":
                        // This check fails for any selection, including an empty string, while the
                        // list is empty.
                        if (!LogTypeList.Any(t => t.Value.Equals(SelectedLogType)))
                        {
                            return "Invalid log type";
                        }
                        break;
                    case "SelectedYearMonth":
                        // The selected month is the first day of that month, so the current month
                        // passes and any later month fails.
                        if (SelectedYearMonth > DateTime.Now)
                        {
                            return "Selected date need to be before current date.";
                        }
                        break;
                    case "LogSeparator":
                        if (LogSeparator.Length <= 0)
                        {
                            return "Log value separator can not be empty.";
                        }
                        break;

                }

                return null;
            }
        }
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        private IDataErrorInfo ErrorInfo { get { return this; } }

        private bool IsValidProperty(string propertyName)
        {
            return ErrorInfo[propertyName] == null;
        }

        private string ValidateDirectory(string directory)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(directory))
                {
                    return "Invalid directory";
                }

                if (!Path.IsPathRooted(directory))
                {
                    return "Invalid directory";
                }

                // The default directory is accepted even if it does not exist yet; any other
                // directory must already exist.
                if (!GetNormalizedDirectory(directory).Equals(GetNormalizedDirectory(DefaultExportDirectory)))
                {
                    if (!Directory.Exists(directory))
                        return "Directory doesn't exist";
                }
            }
            catch (Exception)
            {
                // Any exception during the checks, such as a path that Uri or GetFullPath cannot
                // parse, counts as invalid.
                return "Invalid directory";
            }
            return null;
        }

        private static string GetNormalizedDirectory(string directory)
        {
            // Trailing separators are trimmed and the result is lower-cased, so "X:\Logs\" and
            // "x:\logs" compare as equal.
            return Path.GetFullPath(new Uri(directory).LocalPath)
                       .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                       .ToLowerInvariant();
        }

        #endregion
    }
}
