/*
 * Shows the status text, progress, log and errors of an add-on installation, and lets the
 * installing code block on a modal prompt until the user answers. ShowPrompt and
 * ShowPasswordPrompt set PromptIsOpen and install a prompt view model that is handed this object.
 * They then wait on an AutoResetEvent. The matching SetPromptResult overload stores the answer and
 * signals that event, which releases the waiting caller. Because the wait blocks its thread, a
 * show method must not run on the thread that delivers the answer. The error list and log path are
 * later read by the summary page.
 */
using System.Windows.Input;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Web.Services;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class AddOnProgressViewModel : LccPageViewModelBase, IPromptCallbacks
    {
        #region Events
        private string _systemStatus;
        private string _actionStatus;
        private double _progressPercent;
        /// <summary>
        /// Created unsignalled. Each Set releases one WaitOne and resets, so one answer releases
        /// one prompt. Button prompts and password prompts use separate events, so an answer of one
        /// kind never wakes the other kind's wait.
        /// </summary>
        private readonly System.Threading.AutoResetEvent _waitForPromptResult;
        private readonly System.Threading.AutoResetEvent _waitForPasswordPromptResult;
        private bool _promptIsOpen;
        private bool _showLog;
        /// <summary>
        /// Holds PromptResult.Unknown until an answer is stored.
        /// </summary>
        private PromptResult _promptResult;
        private string _passwordPromptResult;

        public ConcurrentObservableCollection<ErrorItem> ErrorList { get; private set; }
        public ConcurrentObservableCollection<string> LogList { get; private set; }
        public string LogPath { get; set; }
        #endregion

        #region Methods
        public AddOnProgressViewModel(ApplicationViewModel applicationViewModel)
            : base(applicationViewModel)
        {
            ErrorList = new ConcurrentObservableCollection<ErrorItem>();
            LogList = new ConcurrentObservableCollection<string>();
            _waitForPromptResult = new System.Threading.AutoResetEvent(false);
            _waitForPasswordPromptResult = new System.Threading.AutoResetEvent(false);
            _promptResult = PromptResult.Unknown;

            // Adding or removing a log line also raises a change for LogList itself, so anything
            // bound to the whole property re-reads it.
            LogList.CollectionChanged += (sender, args) =>
                {
                    OnPropertyChanged("LogList");
                };
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each read builds a new command, which flips ShowLog.
        /// </summary>
        public ICommand ToggleLogCommand { get { return CreateCommand((param) => { ShowLog = !ShowLog; }); } }
        #endregion

        #region Properties
        public string SystemStatus
        {
            // Null, empty or whitespace-only text shows the localized "Initializing" string, so
            // that text appears until a real status is set.
            get { return string.IsNullOrWhiteSpace(_systemStatus) ? ResourceHandler.GetString("Initializing") : _systemStatus; }
            set
            {
                // Raises a notification only on a real change, unlike ProgressPercent, ShowLog and
                // PromptIsOpen, which notify on every set.
                if(_systemStatus != value)
                {
                    _systemStatus = value;
                    RaisePropertyChanged("SystemStatus");
                }
            }
        }

        public string ActionStatus
        {
            get { return _actionStatus; }
            set
            {
                if(_actionStatus != value)
                {
                    _actionStatus = value;
                    RaisePropertyChanged("ActionStatus");
                }
            }
        }

        public double ProgressPercent
        {
            get { return _progressPercent; }
            set
            {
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

        public bool PromptIsOpen
        {
            get { return _promptIsOpen; }
            set
            {
                _promptIsOpen = value;
                RaisePropertyChanged("PromptIsOpen");
            }
        }

        public override string Name
        {
            get { return "AddOnProgress"; }
        }

        /// <summary>
        /// Blocks the calling thread until SetPromptResult(PromptResult) is called, then clears
        /// PromptIsOpen and returns the stored answer.
        /// </summary>
        public PromptResult ShowPrompt(string title, string message, bool showOk, bool showAbort, bool showRetry, bool showIgnore, bool showCancel)
        {
            PromptIsOpen = true;
            // If SetPromptResult ran while no prompt was waiting, the event stays signalled. The
            // next WaitOne then returns at once, and because of this reset the call returns
            // Unknown.
            _promptResult = PromptResult.Unknown;
            ChangePromptViewModel(new ErrorPromptViewModel(ApplicationViewModel, this, title, message, showOk, showAbort, showRetry, showIgnore, showCancel));

            _waitForPromptResult.WaitOne();
            PromptIsOpen = false;
            return _promptResult;
        }

        /// <summary>
        /// Stores the answer before signalling, so the released caller reads the new value.
        /// </summary>
        public void SetPromptResult(PromptResult result)
        {
            _promptResult = result;
            _waitForPromptResult.Set();
        }

        /// <summary>
        /// Works the same way as ShowPrompt, but the answer is text and comes through the string
        /// overload of SetPromptResult.
        /// </summary>
        public string ShowPasswordPrompt(string message)
        {
            PromptIsOpen = true;
            _passwordPromptResult = string.Empty; // Default to empty password
            ChangePromptViewModel(new PasswordPromptViewModel(ApplicationViewModel, this, message));

            _waitForPasswordPromptResult.WaitOne();
            PromptIsOpen = false;
            return _passwordPromptResult;
        }

        /// <summary>
        /// Because of overloading by argument type, a string answer only ever releases
        /// ShowPasswordPrompt.
        /// </summary>
        public void SetPromptResult(string result)
        {
            _passwordPromptResult = result;
            _waitForPasswordPromptResult.Set();
        }

        #endregion
    }
}
