/*
 * Backs the page that lists web-site directories and grants them permissions through
 * WebSiteDirectoryPermissionHelper. Showing the page reloads the directory list synchronously from
 * the helper. The single set command starts a background pass over the list on its first press,
 * marking each directory Set as it succeeds and posting the helper's errors on failure; a press
 * while the pass runs requests cancellation. The cancel flag lives in the helper's
 * CancelPermissions, so the view model and the helper share it. Both busy flags are cleared when
 * the pass completes.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Threading.Tasks;
    using Common;
    using Common.Gui.Infrastructure;
    using Common.Gui.Models;
    using Common.Infrastructure;
    using Models;
    using Common.Installer;

    public class WebSiteDirectoryPermissionViewModel : LccPageViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Source of directory paths and of permission setting. It also holds the cancel flag
        /// exposed by IsCancelingWebSiteDirectoryPermissions.
        /// </summary>
        private readonly WebSiteDirectoryPermissionHelper _helper;
        private bool _isSettingWebSiteDirectoryPermissions;
        /// <summary>
        /// Id of the cancel-request notification, which is closed when the pass acts on the cancel.
        /// </summary>
        private string _cancelNotificationId;
        
        #endregion

        #region Public Constructors

        public WebSiteDirectoryPermissionViewModel(ApplicationViewModel applicationViewModel)
            : base(applicationViewModel)
        {
            _helper = new WebSiteDirectoryPermissionHelper(applicationViewModel.Registry);
            SiteDirectories = new ConcurrentObservableCollection<SiteDirectory>();
            IsSettingWebSiteDirectoryPermissions = false;
            IsCancelingWebSiteDirectoryPermissions = false;    
        }

        #endregion

        #region Public Methods
        public override string Name
        {
            get { return "WebSiteDirectoryPermissions"; }
        }
        public ConcurrentObservableCollection<SiteDirectory> SiteDirectories { get; }

        public ICommand SetWebSiteDirectoryPermissionsCommand
        {
            get
            {
                return CreateCommand(param =>
                    {
                        ThreadedSetWebSiteDirectoryPermissions();
                    });
            }
        }

        /// <summary>
        /// Returns true if back button is enabled.
        /// </summary>
        [DependsOnProperty("IsSettingWebSiteDirectoryPermissions")]
        public bool EnableBackButton
        {
            get { return !IsSettingWebSiteDirectoryPermissions; }
        }

        /// <summary>
        /// Returns true if user interface is enabled.
        /// </summary>
        [DependsOnProperty("IsSettingWebSiteDirectoryPermissions")]
        public bool EnableUserInterface
        {
            get { return !IsSettingWebSiteDirectoryPermissions; }
        }

        /// <summary>
        /// Returns true if set permission button is enabled.
        /// </summary>
        [DependsOnProperty("IsCancelingWebSiteDirectoryPermissions")]
        public bool EnableSetPermissions
        {
            // Disables the set button once cancellation is requested, until the pass clears the
            // flag.
            get { return !IsCancelingWebSiteDirectoryPermissions; }
        }

        /// <summary>
        /// Gets or sets if view model is in a setting web site directory permissions state.
        /// </summary>
        public bool IsSettingWebSiteDirectoryPermissions
        {
                get
                {
                    return _isSettingWebSiteDirectoryPermissions;
                }
                set
                {
                    if (_isSettingWebSiteDirectoryPermissions != value)
                    {
                        _isSettingWebSiteDirectoryPermissions = value;
                        SetCursorType(value ? Cursors.Wait : null);
                        RaisePropertyChanged("IsSettingWebSiteDirectoryPermissions");
                    }
                }
            }

        public bool IsCancelingWebSiteDirectoryPermissions
        {
                get
                {
                    // Reads through to the helper, so the running pass observes a cancel request
                    // set from the UI.
                    return _helper.CancelPermissions;
                }
                set
                {
                    if (_helper.CancelPermissions != value)
                    {
                        _helper.CancelPermissions = value;
                        SetCursorType(value ? Cursors.Wait : null);
                        RaisePropertyChanged("IsCancelingWebSiteDirectoryPermissions");
                    }
                }
            }
        
        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when page is shown.
        /// </summary>
        public override void OnShow()
        {
            // Reloads on every show, which discards the Set marks from earlier runs.
            AddDirectories();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Add directories to view model.
        /// </summary>
        private void AddDirectories()
        {
            CloseAllNotifications();
            SiteDirectories.Clear();
            // The busy flag brackets the synchronous load, showing the wait cursor and disabling
            // the UI meanwhile.
            IsSettingWebSiteDirectoryPermissions = true;
            _helper.GetSiteDirectories().ForEach(directory =>
            {
                SiteDirectories.Add(new SiteDirectory() { Path = directory });
            });
            IsSettingWebSiteDirectoryPermissions = false;
        }
          
        public void ThreadedSetWebSiteDirectoryPermissions()
        {
            // The first press starts the pass. A press while the pass runs requests cancellation
            // once, and further presses do nothing until the pass ends.
            if (!IsSettingWebSiteDirectoryPermissions)
            {
                // Set before the task starts, so a quick second press is treated as a cancel
                // rather than as a second pass.
                IsSettingWebSiteDirectoryPermissions = true;
                Task.Factory.StartNew(SetWebSiteDirectoryPermissions).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                if (!IsCancelingWebSiteDirectoryPermissions)
                {
                    _cancelNotificationId = AddNotification(NotificationType.Information, ResourceHandler.GetString("CancelPermissions"), false);
                    IsCancelingWebSiteDirectoryPermissions = true;
                }
            }
        }

        /// <summary>
        /// Set web site directory permissions.
        /// </summary>
        private void SetWebSiteDirectoryPermissions()
        {
            bool apply = true;
            CloseAllNotifications();
            IsSettingWebSiteDirectoryPermissions = true;
            ResetDirectories();
            // Directories are processed in list order. A failure does not stop the loop; only a
            // cancel seen after a successful directory does.
            foreach (SiteDirectory directory in SiteDirectories)
            {
                if (_helper.SetDirectoryPermission(directory.Path))
                {
                    // Cancel is checked only after a directory succeeds, so the directory just
                    // processed stays unmarked and no success message follows.
                    if (IsCancelingWebSiteDirectoryPermissions)
                    {
                        CloseNotification(_cancelNotificationId);
                        apply = false;
                        break;
                    }
                    directory.Set = true;
                }
                else
                {
                    // Posts each helper error as its own non-persistent notification, leaves the
                    // directory unmarked and suppresses the final success message.
                    _helper.GetErrors().ToList().ForEach(error =>
                    {
                        AddNotification(NotificationType.Error, error, false);
                    });
                    directory.Set = false;
                    apply = false;
                }
            }

            if (apply)
            {
                AddNotification(NotificationType.Success, ResourceHandler.GetString("PermissionsSetSuccessfully"), false);
            }
            // Clearing both flags re-enables the UI and the set button for the next run.
            IsSettingWebSiteDirectoryPermissions = false;
            IsCancelingWebSiteDirectoryPermissions = false;
        }

        /// <summary>
        /// Reset all directories.
        /// </summary>
        private void ResetDirectories()
        {
             // Clears marks from any earlier run, so only this run's successes show as Set.
             foreach(SiteDirectory directory in SiteDirectories)
            {
                directory.Set = false;
            }
        }
        #endregion
    }
}
