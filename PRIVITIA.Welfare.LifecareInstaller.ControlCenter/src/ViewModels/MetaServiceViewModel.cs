/*
 * Drives a page for reading and posting configuration values through a meta service. When the page
 * is shown, a background task connects to the service, fills the domain list and creates a fresh
 * shared ConfigurationValueRequest. The property setters then copy each user choice into that
 * request, so RequestUrlText always reflects the current selection. The get and post commands run
 * CallService on worker tasks: a get loads the response into the script editor, and a post shows
 * the service's reply. Highlighting and search go through the editor passed to RegisterEditor, and
 * pasting CSV turns key/value lines into a change script.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using Cursors = System.Windows.Input.Cursors;
using TextDataFormat = System.Windows.TextDataFormat;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class MetaServiceViewModel : LccPageViewModelBase
    {
        /// <summary>
        /// Format defaults go straight into the fields instead of through the setters, because
        /// _request is still null here and those setters write into it.
        /// </summary>
        public MetaServiceViewModel(ApplicationViewModel applicationViewModel)
            : base(applicationViewModel)
        {
            DomainList = new ConcurrentObservableCollection<string>();
            CultureList = new ConcurrentObservableCollection<CultureItem>();
            _selectedScriptFormat = ConfigurationValueFormat.MetaScript;
            _selectedUrlFormat = RestCallFormat.Https;
        }

        public override string Name => "MetaService";

        public override void OnShow()
        {
            // Loading runs on a worker task so the UI thread stays free; SetMetaServiceUri catches
            // and reports its own failures.
            ThreadedAction(SetMetaServiceUri);
        }

        public string SelectedDomain
        {
            get
            {
                return _selectedDomain;
            }

            set
            {
                // The request is updated before the culture list is rebuilt, and that rebuild also
                // resets SelectedCulture for the new domain.
                _selectedDomain = value;
                _request.Domain = value;
                UpdateCultureList();
                RaisePropertyChanged(nameof(SelectedDomain));
            }
        }

        public CultureItem SelectedCulture
        {
            get
            {
                return _selectedCulture;
            }

            set
            {
                _selectedCulture = value;
                // Clearing the culture also clears UICulture on the request, but ValueFilter is
                // only replaced when a culture is given, so the previous filter stays on the
                // request.
                _request.UICulture = value?.Culture;
                if (value != null)
                {
                    _request.UICulture = value.Culture;
                    _request.ValueFilter = value.ValueFilter;
                }

                RaisePropertyChanged(nameof(SelectedCulture));
            }
        }

        [DependsOnProperty(nameof(IsGettingValues), nameof(IsPostingValues), nameof(IsInitialized),
            nameof(DomainList))]
        public bool EnableUserInterface
        {
            get
            {
                // After a successful load DomainList holds at least the system domain, so an empty
                // list here means loading failed and the page stays disabled.
                return !IsGettingValues && !IsPostingValues && IsInitialized && DomainList.Any();
            }
        }

        [DependsOnProperty(nameof(IsGettingValues), nameof(IsPostingValues))]
        public bool EnableBackButton
        {
            get
            {
                return !IsGettingValues && !IsPostingValues;
            }
        }

        public bool IsGettingValues
        {
            get
            {
                return _isGettingValues;
            }

            set
            {
                _isGettingValues = value;
                // A wait cursor is shown while a get runs and reset when the flag is cleared.
                SetCursorType(value ? Cursors.Wait : null);
                RaisePropertyChanged(nameof(IsGettingValues));
            }
        }

        public bool IsPostingValues
        {
            get
            {
                return _isPostingValues;
            }

            set
            {
                _isPostingValues = value;
                SetCursorType(value ? Cursors.Wait : null);
                RaisePropertyChanged(nameof(IsPostingValues));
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
                // This logic is inverted: the page is busy until initialization completes, so
                // false shows the wait cursor.
                SetCursorType(value ? null : Cursors.Wait);
                RaisePropertyChanged(nameof(IsInitialized));
            }
        }

        public RestCallFormat SelectedUrlFormat
        {
            get
            {
                return _selectedUrlFormat;
            }

            set
            {
                // Stored on the request so that RequestUrlText picks up the new call format.
                _selectedUrlFormat = value;
                _request.CallFormat = value;
                RaisePropertyChanged(nameof(SelectedUrlFormat));
            }
        }

        public ConfigurationValueFormat SelectedScriptFormat
        {
            get
            {
                return _selectedScriptFormat;
            }

            set
            {
                _selectedScriptFormat = value;
                _request.Format = value;
                // The culture list depends on the format, since MetaScript adds the fixed "All"
                // and "Country" entries; highlighting only switches while the editor is empty, so
                // loaded text keeps the highlighting it was loaded with.
                UpdateCultureList();
                if (string.IsNullOrWhiteSpace(MetaScriptText))
                {
                    SetSyntaxDefinition(value);
                }

                RaisePropertyChanged(nameof(SelectedScriptFormat));
            }
        }

        public bool GetSchemaChecked
        {
            get
            {
                return _getSchemaChecked;
            }

            set
            {
                _getSchemaChecked = value;
                _request.Schema = value;
                RaisePropertyChanged(nameof(GetSchemaChecked));
            }
        }

        public string MetaScriptText
        {
            get
            {
                return _metaScriptText;
            }

            set
            {
                // Only the editor text changes here; the request content is taken from this value
                // when a post is made.
                _metaScriptText = value;
                RaisePropertyChanged(nameof(MetaScriptText));
            }
        }

        public string BaseKeyText
        {
            get
            {
                return _baseKeyText;
            }

            set
            {
                _baseKeyText = value;
                // The base key goes onto the request and becomes part of the request URL.
                _request.BaseKey = value;
                RaisePropertyChanged(nameof(BaseKeyText));
            }
        }

        public ConcurrentObservableCollection<string> DomainList { get; }

        public ConcurrentObservableCollection<CultureItem> CultureList { get; }

        public string ResponseText
        {
            get
            {
                return _responseText;
            }

            set
            {
                _responseText = value;
                RaisePropertyChanged(nameof(ResponseText));
            }
        }

        [DependsOnProperty(nameof(SelectedDomain), nameof(SelectedCulture), nameof(SelectedScriptFormat),
            nameof(SelectedUrlFormat), nameof(BaseKeyText), nameof(GetSchemaChecked))]
        public string RequestUrlText
        {
            get
            {
                // Any exception from building the URL is swallowed and the last URL built
                // successfully is kept in _requestUrlText; it is an empty string until the first
                // success.
                try
                {
                    _requestUrlText = _request?.RequestUrl;
                }
                catch (Exception)
                {
                    // ignore
                }

                return _requestUrlText ?? string.Empty;
            }
        }

        public ICommand PostMetaScriptCommand
        {
            get
            {
                // Each command is created lazily once and then cached, and its work runs on a
                // worker task through ThreadedAction.
                return _postMetaScriptCommand ??=
                    new RelayCommand(a => ThreadedAction(PostMetaScript));
            }
        }

        public ICommand GetBaseKeyCommand
        {
            get
            {
                return _getBaseKeyCommand ??=
                    new RelayCommand(a => ThreadedAction(GetBaseKey));
            }
        }

        public ICommand HideSearchCommand
        {
            get
            {
                return _hideSearchCommand ??=
                    new RelayCommand(a => { ShowSearch = false; });
            }
        }

        public ICommand ShowSearchCommand
        {
            get
            {
                return _showSearchCommand ??=
                    new RelayCommand(a => { ShowSearch = true; });
            }
        }

        public ICommand SearchBackwardCommand
        {
            get
            {
                return _searchBackwardCommand ??=
                    new RelayCommand(a => ThreadedAction(() => Search(true)), c => ShowSearch);
            }
        }

        public ICommand SearchForwardCommand
        {
            get
            {
                return _searchForwardCommand ??=
                    new RelayCommand(a => ThreadedAction(() => Search(false)), c => ShowSearch);
            }
        }

        public bool ShowSearch
        {
            get
            {
                return _showSearch;
            }

            set
            {
                _showSearch = value;
                // Opening or closing the search bar always empties the search text.
                SearchText = string.Empty;
                RaisePropertyChanged(nameof(ShowSearch));
            }
        }

        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                _searchText = value;
                RaisePropertyChanged(nameof(SearchText));
            }
        }

        private void SetMetaServiceUri()
        {
            try
            {
                // The page is reset and marked busy before anything is fetched, so a failed reload
                // leaves it empty and disabled.
                IsInitialized = false;
                CultureList.Clear();
                DomainList.Clear();
                ResponseText = string.Empty;
                ShowSearch = false;

                // The certificate callback is chosen before the URI is handed to
                // ConfigurationManager and the domains are listed.
                DisableServicePointManagerCertificateCheckIfNeeded();
                ConfigurationManager.MetaServiceUri = MetaServiceUri;

                if (!ConfigurationManager.IsInitialized)
                {
                    throw new Exception("ConfigurationManager not initialized.");
                }

                List<ConfigurationDomain> metaDomains = ConfigurationManager.ListDomains();
                // The system domain is added first, so index 0 always holds it and it becomes the
                // initial selection below.
                DomainList.Add(ConfigurationManager.SystemDomainId);
                foreach (ConfigurationDomain domain in metaDomains)
                {
                    DomainList.Add(domain.DomainId);
                }

                // Initialize property-backing options
                _request = new ConfigurationValueRequest();
                // Each setter below writes into the request just created, so it must exist first;
                // going through the setters instead of the fields also raises the change
                // notifications.
                BaseKeyText = string.Empty;
                MetaScriptText = string.Empty;
                GetSchemaChecked = false;
                SelectedDomain = DomainList[0];
                SelectedScriptFormat = ConfigurationValueFormat.MetaScript;
                SelectedUrlFormat = RestCallFormat.Https;
                SetSyntaxDefinition(SelectedScriptFormat);
                IsInitialized = true;
            }
            catch (Exception e)
            {
                // IsInitialized stays false, which would leave the wait cursor up, so the cursor
                // is reset explicitly before the error notification is shown.
                EventLog.WriteError(e, "{0}", e.Message);
                SetCursorType(null);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadMetaDomains"), false);
            }
        }

        /// <summary>
        /// Captured once, when the instance is created, so the process-wide callback can be put
        /// back when the service is not local.
        /// </summary>
        private readonly RemoteCertificateValidationCallback _defaultRemoteCertificateValidationCallback =
            ServicePointManager.ServerCertificateValidationCallback;

        private void DisableServicePointManagerCertificateCheckIfNeeded()
        {
            if (MetaServiceUri.AbsoluteUri.ToLower().Contains("https://localhost"))
            {
                // ServicePointManager is static, so this callback applies to every HttpWebRequest
                // in the process: a certificate is accepted when it has no policy errors or when
                // the request targets a loopback address.
                ServicePointManager.ServerCertificateValidationCallback =
                    (sender, certificate, chain, sslPolicyErrors) =>
                        sslPolicyErrors == SslPolicyErrors.None ||
                        (sender is HttpWebRequest request && request.RequestUri.IsLoopback);
            }
            else
            {
                ServicePointManager.ServerCertificateValidationCallback = _defaultRemoteCertificateValidationCallback;
            }
        }

        private void UpdateCultureList()
        {
            CultureList.Clear();
            // The selection is cleared first, which also clears the request's UICulture before the
            // list is refilled.
            SelectedCulture = null;
            ConfigurationDomain domain = ConfigurationManager.GetDomain(SelectedDomain);
            if (SelectedScriptFormat == ConfigurationValueFormat.MetaScript)
            {
                // MetaScript gets two fixed entries using en-GB, with the Visible and Country
                // filters, followed by one Language entry per active UI culture of the domain.
                CultureList.Add(new CultureItem
                {
                    Name = "All",
                    Culture = new CultureInfo("en-GB"),
                    ValueFilter = ValueFilter.Visible,
                });
                CultureList.Add(new CultureItem
                {
                    Name = "Country",
                    Culture = new CultureInfo("en-GB"),
                    ValueFilter = ValueFilter.Country,
                });
                foreach (CultureInfo culture in domain.ActiveUICultures)
                {
                    CultureList.Add(new CultureItem
                    {
                        Name = culture.Name,
                        Culture = culture,
                        ValueFilter = ValueFilter.Language,
                    });
                }

                // Two entries were just added, so this always selects "All".
                if (CultureList.Any())
                {
                    SelectedCulture = CultureList[0];
                }
            }
            else
            {
                // Other formats get one Visible entry per active culture, and the domain's default
                // culture is preselected by name; for example, with en-GB and de-DE active and
                // de-DE as default, de-DE is selected, and if no name matches, SelectedCulture
                // stays null.
                foreach (CultureInfo culture in domain.ActiveUICultures)
                {
                    var item = new CultureItem
                    {
                        Name = culture.Name,
                        Culture = culture,
                        ValueFilter = ValueFilter.Visible,
                    };
                    if (culture.Name == domain.DefaultCulture.Name)
                    {
                        SelectedCulture = item;
                    }

                    CultureList.Add(item);
                }
            }
        }

        private void PostMetaScript()
        {
            try
            {
                // The busy flag disables the page first, and the finally block clears it even if
                // CallService throws; that exception then reaches OnTaskException through the
                // continuation set up in ThreadedAction.
                IsPostingValues = true;
                ShowSearch = false;
                CallService(RequestMethod.Post);
            }
            finally
            {
                IsPostingValues = false;
            }
        }

        private void GetBaseKey()
        {
            try
            {
                // Like a post, but a get fills the editor rather than the response box.
                IsGettingValues = true;
                ShowSearch = false;
                CallService(RequestMethod.Get);
            }
            finally
            {
                IsGettingValues = false;
            }
        }

        private void Search(bool rightToLeft)
        {
            var success = false;
            // Search runs on a worker task, but FindNext touches the editor, so it is marshalled
            // synchronously to the UI thread; if there is no application or dispatcher, success
            // stays false and a beep is played.
            Application.Current?.Dispatcher?.Invoke(() => { success = FindNext(SearchText, rightToLeft); });
            if (!success)
            {
                SystemSounds.Beep.Play();
            }
        }

        private bool FindNext(string search, bool rightToLeft)
        {
            Regex regex = GetRegex(search, rightToLeft);
            var selectionStart = _metaScriptEditor.SelectionStart;
            var selectionLength = _metaScriptEditor.SelectionLength;
            // A forward search starts after the current selection so the same match is not found
            // again, and a backward search starts at the selection start. In "abcabc" with "abc"
            // selected at 0, a forward search starts at 3 and finds the second occurrence.
            var startLocation = rightToLeft ? selectionStart : selectionStart + selectionLength;
            Match match = regex.Match(_metaScriptEditor.Text, startLocation);
            if (!match.Success)
            {
                // Searching wraps around: with nothing found, it restarts from the far end of the
                // text, so a forward search from 6 in "abcabc" finds the match at 0 again.
                match = regex.Match(_metaScriptEditor.Text, rightToLeft ? _metaScriptEditor.Text.Length : 0);
            }

            if (match.Success)
            {
                _metaScriptEditor.Select(match.Index, match.Length);
                ICSharpCode.AvalonEdit.Document.TextLocation loc =
                    _metaScriptEditor.Document.GetLocation(match.Index);
                // The editor scrolls to the line and column of the match so the selection is
                // visible.
                _metaScriptEditor.ScrollTo(loc.Line, loc.Column);
            }


            return match.Success;
        }

        private static Regex GetRegex(string search, bool rightToLeft = false)
        {
            RegexOptions options = RegexOptions.IgnoreCase;
            if (rightToLeft)
            {
                options |= RegexOptions.RightToLeft;
            }

            // The text is escaped so it is matched literally and case-insensitively; a match
            // taking more than 10 seconds throws RegexMatchTimeoutException.
            return new Regex(Regex.Escape(search), options, TimeSpan.FromSeconds(10));
        }

        private void CallService(RequestMethod requestMethod)
        {
            ResponseText = string.Empty;
            _request.Method = requestMethod;
            // Only non-GET requests send the editor text as the body.
            _request.RequestContent = _request.Method != RequestMethod.Get ? MetaScriptText : null;
            using ConfigurationValueResponse response = _request.GetResponse();
            if (_request.Method == RequestMethod.Get)
            {
                // CSV responses are converted to tab-separated lines, the layout
                // CreateChangeScript reads when pasting.
                MetaScriptText = SelectedScriptFormat == ConfigurationValueFormat.Csv
                    ? NormalizeCsv(response.ReadToEnd())
                    : response.ReadToEnd();
                SetSyntaxDefinition(SelectedScriptFormat);
            }
            else
            {
                // A failed post shows only the status code name, for example "BadRequest" for
                // HttpStatusCode.BadRequest.
                ResponseText = response.StatusCode == HttpStatusCode.OK
                    ? response.ReadToEnd()
                    : response.StatusCode.ToString();
            }
        }

        private static string NormalizeCsv(string csv)
        {
            var sb = new StringBuilder();
            var sr = new StringReader(csv);
            string line = sr.ReadLine();
            while (line != null)
            {
                // Splitting only at the first comma keeps commas inside the value: "a.b,1,2"
                // becomes "a.b", a tab, then "1,2", and a line with no comma becomes the key
                // followed by a tab.
                var parts = line.Split(new[] {','}, 2);
                var key = parts[0];
                var value = parts.Length > 1 ? parts[1] : string.Empty;
                sb.AppendLine(key + '\t' + value);
                line = sr.ReadLine();
            }

            return sb.ToString();
        }

        private void SetSyntaxDefinition(ConfigurationValueFormat format)
        {
            // Any format not listed leaves the definition null, which clears the editor's
            // highlighting.
            IHighlightingDefinition definition = null;
            switch (format)
            {
                case ConfigurationValueFormat.MetaScript:
                    definition = GetSyntaxDefinition(ConfigurationValueFormat.MetaScript);
                    break;
                case ConfigurationValueFormat.Xml:
                    definition = GetSyntaxDefinition(ConfigurationValueFormat.Xml);
                    break;
                case ConfigurationValueFormat.Csv:
                    definition = GetSyntaxDefinition(ConfigurationValueFormat.Csv);
                    break;
            }

            // This is called from worker tasks, so the assignment is marshalled to the UI thread.
            Application.Current?.Dispatcher?.Invoke(() => { _metaScriptEditor.SyntaxHighlighting = definition; });
        }

        private static IHighlightingDefinition GetSyntaxDefinition(ConfigurationValueFormat format)
        {
            string resource;
            switch (format)
            {
                case ConfigurationValueFormat.MetaScript:
                    resource = "MetaScriptSyntaxHighlighting.xshd";
                    break;
                case ConfigurationValueFormat.Csv:
                    resource = "CsvSyntaxHighlighting.xshd";
                    break;
                case ConfigurationValueFormat.Xml:
                    // XML uses the definition built into the highlighting manager; the other two
                    // come from embedded resources.
                    return HighlightingManager.Instance.GetDefinition("XML");
                default:
                    throw new ArgumentException("Invalid format.");
            }

            Assembly assembly = Assembly.GetExecutingAssembly();
            var assemblyName = assembly.GetName().Name;
            using (Stream s = assembly.GetManifestResourceStream(assemblyName + ".Resources." + resource))
            {
                if (s == null)
                    throw new InvalidOperationException("Couldn't find embedded XML syntax highlighting definition.");
                using (var reader = new XmlTextReader(s))
                {
                    return HighlightingLoader.Load(reader, HighlightingManager.Instance);
                }
            }
        }

        /// <summary>
        /// The work is started and not awaited; the continuation runs only if the task faults and
        /// passes the failed task to OnTaskException.
        /// </summary>
        private void ThreadedAction(Action action)
        {
            // Set up a task to run the long running work
            Task backgroundTask = Task.Factory.StartNew(action);

            // Set up another task to handle any exception that might have occurred
            backgroundTask.ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// This is the request shared by all setters and by CallService; it is null until
        /// SetMetaServiceUri first runs.
        /// </summary>
        private ConfigurationValueRequest _request;

        private bool _isGettingValues;
        private bool _isPostingValues;
        private bool _isInitialized;
        private bool _getSchemaChecked;
        private string _metaScriptText;
        private string _baseKeyText;
        private string _responseText;
        private string _requestUrlText;
        private ICommand _getBaseKeyCommand;
        private ICommand _postMetaScriptCommand;
        private ICommand _searchBackwardCommand;
        private ICommand _searchForwardCommand;
        private ICommand _showSearchCommand;
        private ICommand _hideSearchCommand;
        private RestCallFormat _selectedUrlFormat;
        private ConfigurationValueFormat _selectedScriptFormat;
        private string _selectedDomain;
        private CultureItem _selectedCulture;
        private bool _showSearch;
        private string _searchText;

        /// <summary>
        /// The editor is set by RegisterEditor and used for search, highlighting and CSV paste
        /// detection.
        /// </summary>
        private TextEditor _metaScriptEditor;

        public void RegisterEditor(TextEditor editor)
        {
            _metaScriptEditor = editor;
            // PreviewKeyDown sees Ctrl+V before the editor handles the key.
            _metaScriptEditor.PreviewKeyDown += MetaScriptEditor_OnKeyDown;
        }

        private void MetaScriptEditor_OnKeyDown(object sender, KeyEventArgs e)
        {
            // The event is not marked handled, so the key press still reaches the editor after
            // this check.
            if (SelectedScriptFormat == ConfigurationValueFormat.Csv &&
                e.Key == Key.V &&
                (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control &&
                Clipboard.ContainsText(TextDataFormat.CommaSeparatedValue))
            {
                // The clipboard is read here, on the UI thread, because WPF clipboard access needs
                // an STA thread; only the text is passed on to the worker task.
                var csv = Clipboard.GetText(TextDataFormat.Text);
                ThreadedAction(() => PasteCsvContent(csv));
            }
        }

        private void PasteCsvContent(string csv)
        {
            try
            {
                IsPostingValues = true;
                ShowSearch = false;
                MetaScriptText = csv;
                SetSyntaxDefinition(ConfigurationValueFormat.Csv);
                // The pasted text is shown as CSV, and the response box receives the generated
                // change script.
                ResponseText = CreateChangeScript(MetaScriptText);
            }
            finally
            {
                IsPostingValues = false;
            }
        }

        private string CreateChangeScript(string csv)
        {
            // Current values are read for the selected domain and culture, so SelectedCulture must
            // be set when this runs.
            ConfigurationReader reader =
                ConfigurationManager.GetReader(SelectedDomain, SelectedCulture.Culture);
            var sr = new StringReader(csv);
            var script = new StringBuilder();
            script.AppendLine("// -------------------------------------------------");
            script.AppendLine("// Generated script containing changed values");
            script.AppendLine("// -------------------------------------------------");
            // Reading stops when Peek returns -1 at the end of the text.
            while (sr.Peek() > 0)
            {
                string line = sr.ReadLine();
                if (line == null)
                {
                    break;
                }

                // Lines without a tab are skipped; the key is everything before the first tab and
                // the value is everything after it.
                var tab = line.IndexOf('\t');
                if (tab >= 0)
                {
                    var key = line.Substring(0, tab);
                    var value = line.Substring(tab + 1);
                    if (reader.ContainsKey(key))
                    {
                        if (reader.ReadString(key) != value)
                        {
                            // Only values that differ from the stored ones produce a line; for
                            // example, "a.b", a tab, then "5" with "4" stored under de-DE gives
                            // "AddDomainValue|Visible|de-DE|a.b|5".
                            script.AppendLine($"AddDomainValue|Visible|{SelectedCulture.Culture}|{key}|{value}");
                        }
                    }
                    else
                    {
                        // Keys unknown to the reader become comment lines instead of commands.
                        script.AppendLine("// Invalid key: " + key);
                    }
                }
            }

            return script.ToString();
        }
    }
}
