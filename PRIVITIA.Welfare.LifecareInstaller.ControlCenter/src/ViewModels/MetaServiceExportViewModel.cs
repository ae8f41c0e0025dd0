/*
 * Exports configuration meta values from the meta service into a timestamped .meta file in a
 * chosen folder. When the page is shown, Initialize runs on a background task: it builds
 * SystemDomainList from the system domain id and the current domain id, and adds one selectable
 * "Include All Values" item to DomainList. Export then reuses these. For each domain it requests
 * the meta script through the shared _request, filters the lines, and passes them to SaveMetaKeys.
 * The last step reports success or the failed domains as a notification. Certificate handling for
 * a localhost meta service is switched process-wide through ServicePointManager before any request
 * is made.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Input;
using IODirectory = System.IO.Directory;
using LccInfrastructure = PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using LccModels = PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Page view model for the meta export page; work is pushed to background tasks, and the
    /// IsLoading and IsExporting flags gate the UI while it runs.
    /// </summary>
    public class MetaServiceExportViewModel : LccPageViewModelBase
    {
        #region Fields

        bool _isExporting;
        bool _isLoading;
        bool _isInitialized;
        string _targetFolder;



        /// <summary>
        /// Shared request object: GetRequest assigns it before each GetMetaKeys call, which only
        /// sets its Domain, so it must be assigned first or the previous culture's request is
        /// reused.
        /// </summary>
        ConfigurationValueRequest _request;
        ICommand _exportCommand;
        /// <summary>
        /// Captured when the instance is created, so
        /// DisableServicePointManagerCertificateCheckIfNeeded can put back whatever callback was
        /// active at that moment.
        /// </summary>
        private readonly RemoteCertificateValidationCallback _defaultRemoteCertificateValidationCallback = ServicePointManager.ServerCertificateValidationCallback;
        /// <summary>
        /// Filled by Initialize in a fixed order, system domain id first and then the current
        /// domain id; Export walks it in that order.
        /// </summary>
        private List<string> SystemDomainList = new List<string>();

        /// <summary>
        /// Cultures queried per non-"*" domain during export; any entry for which GetRequest
        /// returns null is skipped.
        /// </summary>
        private List<string> cultureList = new List<string>()
        {
            "kalle",
            "en-GB",
            "sv-SE",
            "fi-FI",
            "sv-FI",
            "nn-NO",
            "nb-NO",
        };
        #endregion Fields

        #region Constructors

        public MetaServiceExportViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            DomainList = new ConcurrentObservableCollection<ExportMetaDomainConfigurationItem>();

        }
        #endregion Constructors

        #region Properties
        
        public ConcurrentObservableCollection<ExportMetaDomainConfigurationItem> DomainList { get; }

        public ICommand ExportCommand
        {
            get
            {
                // The command is created once and cached; each execution runs Export on a
                // background task instead of the UI thread.
                return _exportCommand ?? (_exportCommand = new RelayCommand(a => ThreadedAction(Export)));
            }
        }

        public override string Name
        {
            get { return "MetaServiceExport"; }
        }
        #endregion Properties

        #region Methods

        public override void OnShow()
        {
            // Runs on a task so the meta service calls do not block the UI; Initialize catches its
            // own exceptions, so faults rarely reach OnTaskException from here.
            ThreadedAction(Initialize);
        }

        /// <summary>
        /// Regex fragments for keys that are always kept, even when an exclude list below would
        /// drop the line.
        /// </summary>
        private readonly List<string> _includeMetaKeys = new List<string>()
        {
            @"Common.Web.IDP.Federation\..*",
            @"Common.FederatedDomain\..*",
            @"Public.Address.we_ec_planningWebModule_base",
            @"Common.Web.IDP.ValidRedirectHost.*"
        };

        /// <summary>
        /// Applied only to AddSystemValue lines; the fragment is inserted into the pattern exactly
        /// as written.
        /// </summary>
        private readonly List<string> _excludeSystemMetaKeys = new List<string>()
        {
            @"{0}\..*",
        };

        /// <summary>
        /// Applied only to AddDomainValue lines, dropping domain-specific values such as database
        /// settings, addresses and domain identity keys.
        /// </summary>
        private readonly List<string> _excludeDomainMetaKeys = new List<string>()
        {
            @"PCC\.Ciceron\..*",
            @"Public\.Address\..*",
            @"ElderlyCare\.Services\.Bucket\.DatabaseSettings\..*",
            @"Common\.Domain\.Customer.*",
            @"Common\.Domain\.Id",
            @"Common\.Domain\.License.*",
            @"Common\.Domain\.Name",
            @"LifecareInstaller\..*",
            @"Deviation.Services.DatabaseSettings\..*",
            @"Deviation.Services.InstallationDatabaseSettings\..*",
            @"Common.Databases\..*"
        };

        /// <summary>
        /// The getter reads these four properties, and the attribute lists them so the value can be
        /// re-evaluated when any of them changes; it stays false until at least one domain item
        /// exists.
        /// </summary>
        [LccInfrastructure.DependsOnProperty("IsExporting", "IsLoading", "IsInitialized","DomainList")]
        public bool EnableUserInterface
        {
            get
            {
                return !IsExporting && !IsLoading && IsInitialized && DomainList.Any();
            }
        }
        
        /// <summary>
        /// True only when at least one item's Value is set, which is what lets an export be
        /// started.
        /// </summary>
        [LccInfrastructure.DependsOnProperty("IsExporting", "IsLoading", "IsInitialized", "DomainList")]
        public bool IsValid
        {
            get
            {
                return !IsExporting && !IsLoading && IsInitialized && DomainList.Any(d => d.Value);
            }
        }

        [LccInfrastructure.DependsOnProperty("IsExporting", "IsLoading")]
        public bool EnableBackButton
        {
            get
            {
                return !IsExporting && !IsLoading;
            }
        }

        public string TargetFolder
        {
            get { return _targetFolder; }
            set
            {
                _targetFolder = value;
                RaisePropertyChanged("TargetFolder");
            }
        }

        /// <summary>
        /// Setting this also switches the cursor to a wait cursor while true and back when false.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                SetCursorType(value ? System.Windows.Input.Cursors.Wait : null);
                RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Like IsLoading this drives the cursor; Export must reset it on every exit path or the UI
        /// stays disabled.
        /// </summary>
        public bool IsExporting
        {
            get
            {
                return _isExporting;
            }
            set
            {
                _isExporting = value;
                SetCursorType(value ? System.Windows.Input.Cursors.Wait : null);
                RaisePropertyChanged("IsExporting");
            }
        }

        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
            set
            {
                _isInitialized = value;
                RaisePropertyChanged("IsInitialized");
            }
        }

        /// <summary>
        /// Resets state and rebuilds the domain list each time the page is shown; any failure is
        /// logged and shown as a warning, and IsLoading is cleared in finally.
        /// </summary>
        void Initialize()
        {
            try
            {
                CloseAllNotifications();
                IsLoading = true;
                IsInitialized = false;

                DomainList.Clear();
                // Cleared as well as DomainList so repeated shows do not append duplicate domain
                // ids.
                SystemDomainList.Clear();

                // Must precede any meta service call, since it decides how the process validates
                // the server certificate.
                DisableServicePointManagerCertificateCheckIfNeeded();
                
                // The target folder is reset to the Export subfolder on every show, discarding a
                // folder chosen earlier.
                TargetFolder = Path.Combine(InstallationDirectories.TargetDirectory, "Export");

                // The URI is assigned before the IsInitialized check, so the manager works against
                // this page's service.
                ConfigurationManager.MetaServiceUri = MetaServiceUri;
                if (ConfigurationManager.IsInitialized)
                {
                    var domain = ConfigurationManager.GetDomain(ApplicationViewModel.ExecutionContext.CurrentDomain.DomainId);
                    var systemDomain = ConfigurationManager.SystemDomainId;
                    SystemDomainList.Add(systemDomain);

                    var reader = domain.GetReader();

                    List<string> systems = new List<string>();
                    bool isKirEnabled;
                    // A missing or unreadable key leaves the out value false, so that system
                    // simply counts as disabled.
                    reader.TryGetBool("LifecareInstaller.Configuration.Systems.kir.Enabled", out isKirEnabled);
                    if (isKirEnabled)
                    {
                        systems.Add("population");
                    }

                    bool isKarEnabled;
                    reader.TryGetBool("LifecareInstaller.Configuration.Systems.kar.Enabled", out isKarEnabled);
                    if (isKarEnabled)
                    {
                        systems.Add("population");
                    }

                    bool isIfoEnabled;
                    reader.TryGetBool("LifecareInstaller.Configuration.Systems.ifo.Enabled", out isIfoEnabled);
                    if (isIfoEnabled)
                    {
                        systems.Add("family care");
                    }

                    bool isBouEnabled;
                    reader.TryGetBool("LifecareInstaller.Configuration.Systems.bou.Enabled", out isBouEnabled);
                    if (isBouEnabled)
                    {
                        systems.Add("education");
                    }

                    bool isVooEnabled;
                    reader.TryGetBool("LifecareInstaller.Configuration.Systems.voo.Enabled", out isVooEnabled);
                    if (isVooEnabled)
                    {
                        systems.Add("elderly care");
                    }

                    var systemsString = string.Join(", ", systems);

                    // With several systems the last separator becomes " and ", e.g. "population,
                    // education, elderly care" becomes "population, education and elderly care".
                    if (systems.Count > 1)
                    {
                        systemsString = ReplaceLastOccurrence(systemsString, ", ", " and ");
                    }

                    SystemDomainList.Add(domain.DomainId);
                    // This is the only item added, so the single checkbox decides the whole
                    // export; its description depends only on whether any subsystem flag was set.
                    var item = new ExportMetaDomainConfigurationItem("Include All Values", "Include All Values", systems.Any() ? "Include all System and Domain values." : "Domain with no sub systems.", false);
                    // Re-raises DomainList when the item changes, so values computed from it, such
                    // as IsValid and EnableUserInterface, are refreshed.
                    item.PropertyChanged += (sender, args) =>
                    {
                        RaisePropertyChanged("DomainList");
                    };

                    DomainList.Add(item);
                    IsInitialized = true;
                }
                else
                {
                    // Thrown inside the try on purpose, so the shared catch logs it and shows the
                    // load-failure warning.
                    throw new Exception("ConfigurationManager not initialized.");
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);

                AddNotification(LccModels.NotificationType.Warning, ResourceHandler.GetString("FailedToLoadMetaDomains"), false);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Changes the process-wide ServicePointManager callback, so it affects every
        /// HttpWebRequest in the application, not only this page's requests.
        /// </summary>
        private void DisableServicePointManagerCertificateCheckIfNeeded()
        {
            // The comparison is on the lowercased absolute URI, so any https URI to localhost, on
            // any port, takes the relaxed path.
            if (MetaServiceUri.AbsoluteUri.ToLower().Contains("https://localhost"))
            {
                ServicePointManager.ServerCertificateValidationCallback =
                    delegate (Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    {
                        // Certificates with no policy errors are accepted in either case.
                        if (sslPolicyErrors == SslPolicyErrors.None)
                        {
                            return true;
                        }

                        var webRequest = sender as HttpWebRequest;
                        // A certificate with errors is accepted only when the sender is an
                        // HttpWebRequest whose URI is a loopback address; any other sender is
                        // rejected.
                        return webRequest != null && webRequest.RequestUri != null && webRequest.RequestUri.IsLoopback;
                    };
            }
            else
            {
                // Any other URI restores the callback captured at construction, undoing a
                // relaxation left by an earlier show.
                ServicePointManager.ServerCertificateValidationCallback = _defaultRemoteCertificateValidationCallback;
            }
        }
        #region Commands

        public ICommand ChooseTargetDirectoryCommand
        {
            get { return CreateCommand(p => ChooseTargetDirectory()); }
        }

        private void ChooseTargetDirectory()
        {
            // The dialog opens on the current target folder when it exists, otherwise on the
            // installation target directory.
            var folderBrowserDialog = new FolderBrowserDialog()
            {
                RootFolder = Environment.SpecialFolder.MyComputer,
                SelectedPath = IODirectory.Exists(TargetFolder) ? TargetFolder : InstallationDirectories.TargetDirectory
            };
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                TargetFolder = folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Runs on a background task. The first block runs only when every item is selected, and
        /// only for "*" entries in SystemDomainList. The second block runs for all other ids and
        /// all cultures. Collected lines from both are written together by SaveMetaKeys.
        /// </summary>
        void Export()
        {
            CloseAllNotifications();
            IsExporting = true;
            // Time is written down to ten-thousandths of a second, so exports made in quick
            // succession get distinct file names.
            var timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss.ffff");

            var failedDomains = new List<string>();
            // With the one item from Initialize this is true exactly when the checkbox is set; on
            // an empty list All returns true.
            bool allSelected = DomainList.All(b => b.Value.Equals(true));

            List<string> systemDomainMeta = new List<string>();

            List<string> domainsChecked = new List<string>();

            if (allSelected)
            {
                foreach (var domainId in SystemDomainList)
                {
                    if (domainId.Equals("*"))
                    {
                        // The "*" entry is queried once, in en-GB only.
                        _request = GetRequest("en-GB");

                        try
                        {
                            string metaScript;
                            string responseText;

                            bool success = GetMetaKeys(domainId, out metaScript, out responseText);
                            if (!success)
                            {
                                EventLog.WriteError("{0}", ResourceHandler.GetString("FailedToReadMetaValuesFromDomain", domainId, responseText));
                                failedDomains.Add(domainId);
                                // The entry is skipped for output, but after the catch block it is
                                // still recorded in domainsChecked.
                                continue;
                            }

                            foreach (var meta in FilterMetaScript(metaScript))
                            {
                                systemDomainMeta.Add(meta);
                            }

                        }
                        catch (Exception ex)
                        {
                            EventLog.WriteError(ex, "{0}", ResourceHandler.GetString("FailedToExportMetaValuesFromDomain", domainId, ex.Message));
                            failedDomains.Add(domainId);
                        }
                        domainsChecked.Add(domainId);

                    }

                }
            }

            // One of these conditions holds whenever DomainList has a single item or is empty, so
            // this block runs in every case except a mixed selection.
            if (DomainList.All(b => b.Value.Equals(false)) || DomainList.All(b => b.Value.Equals(true)))
            {
                foreach (var domainId in SystemDomainList)
                {
                    if (!domainId.Equals("*"))
                    {
                        foreach (var culture in cultureList)
                        {
                            if (culture == "en-GB")
                            {
                                _request = GetRequest("en-GB");
                            }
                            else
                            {
                                _request = GetRequest(culture);
                                // GetRequest returns null when it cannot build the request, for
                                // example when CultureInfo rejects the culture name; that culture
                                // is skipped.
                                if (_request is null)
                                {
                                    continue;
                                }
                            }

                            try
                            {
                                string metaScript;
                                string responseText;

                                bool success = GetMetaKeys(domainId, out metaScript, out responseText);
                                if (!success)
                                {
                                    EventLog.WriteError("{0}", ResourceHandler.GetString("FailedToReadMetaValuesFromDomain", domainId, responseText));
                                    // A failure here only skips this culture, so a domain that
                                    // fails in several cultures appears several times in
                                    // failedDomains.
                                    failedDomains.Add(domainId);

                                    continue;
                                }

                                foreach (var meta in FilterMetaScript(metaScript))
                                {
                                    systemDomainMeta.Add(meta);
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLog.WriteError(ex, "{0}", ResourceHandler.GetString("FailedToExportMetaValuesFromDomain", domainId, ex.Message));
                                failedDomains.Add(domainId);
                                // An exception stops the remaining cultures for this domain, but
                                // the domain is still added to domainsChecked below.
                                break;
                            }

                        }
                        // The number of entries collected here, e.g. ["*", current] when all are
                        // selected and the system id is "*", selects the file name in
                        // SaveMetaKeys.
                        domainsChecked.Add(domainId);

                    }
                }
            }

            try
            {
                SaveMetaKeys(domainsChecked, timeStamp, systemDomainMeta);
            }
            catch
            {
                IsExporting = false;
                throw;
            }

            if (failedDomains.Any())
            {
                // Builds the message fragment, e.g. failures on A and B give "domains A, B", which
                // the next step turns into "domains A and B".
                var domains = (failedDomains.Count == 1 ? "domain" : "domains") + " " + string.Join(", ", failedDomains);
                if (failedDomains.Count > 1)
                {
                    domains = ReplaceLastOccurrence(domains, ", ", " and ");
                }

                AddNotification(LccModels.NotificationType.Warning, ResourceHandler.GetString("FailedToExportMetaValuesFromDomains", domains), false);
            }
            else
            {
                AddNotification(LccModels.NotificationType.Success, ResourceHandler.GetString("MetaValuesExportedSuccessfully"), ResourceHandler.GetString("OpenFolderButtonText"), notification => OpenFolder(TargetFolder));
            }

            IsExporting = false;
        }

        /// <summary>
        /// Returns true with the response body on HTTP 200; any other status returns false with the
        /// status name as responseText, while exceptions from the call propagate to the caller.
        /// </summary>
        bool GetMetaKeys(string domain, out string metaScript, out string responseText)
        {
            _request.Domain = domain;


            // The response is disposed once the body or the status has been read.
            using (var response = _request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    metaScript = response.ReadToEnd();
                    responseText = null;
                    return true;
                }
                else
                {
                    metaScript = null;
                    responseText = response.StatusCode.ToString();
                    return false;
                }
            }
        }

        /// <summary>
        /// Splits the script on Environment.NewLine and decides line by line. A line matching an
        /// include key is kept at once; otherwise it is dropped if it matches a system or a domain
        /// exclusion. Matching uses the trimmed line, but the untrimmed line is what is added.
        /// </summary>
        IEnumerable<string> FilterMetaScript(string metaScript)
        {
            // Splitting on Environment.NewLine alone means a script with different line endings
            // stays a single line.
            var lines = metaScript.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            List<string> result = new List<string>();

            foreach (var meta in lines)
            {
                var overrideMeta = false;
                foreach (var key in _includeMetaKeys)
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    if (Regex.IsMatch(meta.Trim(), $@"^(AddDomainValue|AddSystemValue)\|.*\|.*\|{key}\|.*$"))
                    {
                        overrideMeta = true;
                        break;
                    }
                }

                if (overrideMeta)
                {
                    result.Add(meta);
                    continue;
                }

                var excludeSystemMeta = false;
                foreach (var key in _excludeSystemMetaKeys)
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    if (Regex.IsMatch(meta.Trim(), $@"^(AddSystemValue)\|.*\|.*\|{key}\|.*$"))
                    {
                        excludeSystemMeta = true;
                        break;
                    }
                }

                var excludeDomainMeta = false;
                foreach (var key in _excludeDomainMetaKeys)
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    if (Regex.IsMatch(meta.Trim(), $@"^(AddDomainValue)\|.*\|.*\|{key}\|.*$"))
                    {
                        excludeDomainMeta = true;
                        break;
                    }
                }

                // Lines that are neither include nor exclude matches, such as blank or
                // other-command lines, are kept.
                if (!excludeDomainMeta && !excludeSystemMeta)
                {
                    result.Add(meta);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns every line of the script unchanged, with no filtering.
        /// </summary>
        IEnumerable<string> AllMetaScript(string metaScript)
        {
            var lines = metaScript.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            List<string> result = new List<string>();

            foreach (var meta in lines)
            {
                result.Add(meta);
            }

            return result;
        }

        /// <summary>
        /// Writes all collected lines to one file named after the current domain, creating the
        /// target folder if needed. The count of checked domains chooses the name: one gives
        /// "All_Domain_Values", two gives "System_and_Domain_Values". Any other count writes no
        /// file.
        /// </summary>
        void SaveMetaKeys(List<string> domains, string timeStamp, IEnumerable<string> domainSystemList)
        {
            var currentDomain = ConfigurationManager.GetDomain(ApplicationViewModel.ExecutionContext.CurrentDomain.DomainId);

            //create folder
            if (!IODirectory.Exists(TargetFolder))
            {
                IODirectory.CreateDirectory(TargetFolder);
            }

            if (domains.Count.Equals(1))
            {
                var filePath = Path.Combine(TargetFolder, $@"exported_meta_values_{timeStamp}_All_Domain_Values_For_{currentDomain.DomainId}.meta");

                File.WriteAllLines(filePath, domainSystemList);
            }
            else if (domains.Count.Equals(2))
            {
                var filePath = Path.Combine(TargetFolder, $@"exported_meta_values_{timeStamp}_System_and_Domain_Values_For_{currentDomain.DomainId}.meta");

                File.WriteAllLines(filePath, domainSystemList);
            }
        }

        /// <summary>
        /// Passing a folder path to Process.Start opens it in the shell; the true result serves the
        /// notification's button callback.
        /// </summary>
        bool OpenFolder(string folderPath)
        {
            Process.Start(folderPath);
            return true;
        }

        void ThreadedAction(Action action)
        {
            // Continuation runs only when the task faults, handing the exception to
            // OnTaskException; successful runs have no continuation.
            System.Threading.Tasks.Task.Factory.StartNew(action).ContinueWith(OnTaskException, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }
        #endregion Commands

        /// <summary>
        /// Case-insensitive search for the last match; source is returned unchanged when find does
        /// not occur, e.g. ("a, b, c", ", ", " and ") gives "a, b and c".
        /// </summary>
        static string ReplaceLastOccurrence(string source, string find, string replace)
        {
            var index = source.LastIndexOf(find, StringComparison.InvariantCultureIgnoreCase);
            if (index == -1)
            {
                return source;
            }

            return source.Remove(index, find.Length).Insert(index, replace);
        }

        /// <summary>
        /// Builds a plain-text GET request for the given UI culture. en-GB uses the Ignore value
        /// filter and all other cultures the Culture filter. If constructing the request throws,
        /// for example on a culture name CultureInfo does not accept, a warning is logged and null
        /// is returned.
        /// </summary>
        ConfigurationValueRequest GetRequest(string culture)
        {
            try
            {
                if (culture == "en-GB")
                {
                    return new ConfigurationValueRequest
                     {
                        Format = ConfigurationValueFormat.Text,
                        CallFormat = RestCallFormat.Rest,
                        UICulture = new CultureInfo(culture),
                        ValueFilter = ValueFilter.Ignore, //just to have so no meta is excluded.
                        Schema = false,
                        BaseKey = string.Empty,
                        Method = RequestMethod.Get,
                        RequestContent = null
                    };
                }

                    return new ConfigurationValueRequest
                    {
                        Format = ConfigurationValueFormat.Text,
                        CallFormat = RestCallFormat.Rest,
                        UICulture = new CultureInfo(culture),
                        ValueFilter = ValueFilter.Culture,
                        Schema = false,
                        BaseKey = string.Empty,
                        Method = RequestMethod.Get,
                        RequestContent = null
                    };
            }
            catch (System.Exception ex)
            {
                EventLog.WriteWarning(ex, "{0}{1} {2}", "Culture not suported: ", culture, ex.Message);
                return null;
            }
        }
    }
    #endregion Methods
}
