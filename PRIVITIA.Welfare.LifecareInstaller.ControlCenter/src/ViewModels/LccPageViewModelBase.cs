/*
 * Gives every page view model shared access to ApplicationViewModel: its state through
 * read-through properties, navigation and command creation by delegation, and a notification list
 * of its own. All AddNotification overloads end in Show, which can replace an earlier note by id
 * and schedules the close of transient ones. The window helpers marshal cursor, flash and shutdown
 * calls to the UI thread, so pages can call them from background tasks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Base of every Control Center page: hands on the application's state and navigation, and keeps the
    /// page's notifications (found by the id AddNotification returns).
    /// </summary>
    public abstract class LccPageViewModelBase : ObservableObject, IPageViewModel
    {
        // A notification that is not persistent closes itself after this time.
        private static readonly TimeSpan TransientNotificationTime = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Notifications is a concurrent collection because notes are added from background tasks
        /// and closed from Task.Delay continuations.
        /// </summary>
        protected LccPageViewModelBase(ApplicationViewModel applicationViewModel)
        {
            ApplicationViewModel = applicationViewModel;
            Notifications = new ConcurrentObservableCollection<NotificationItem>();
        }

        public abstract string Name { get; }
        public Dictionary<string, string> Parameters { get; set; }
        public ApplicationViewModel ApplicationViewModel { get; }
        public ConcurrentObservableCollection<NotificationItem> Notifications { get; }

        public virtual void OnShow()
        {
        }

        #region Application state
        /// <summary>
        /// Each property reads ApplicationViewModel on every access, so pages see the current
        /// value, not one taken at construction.
        /// </summary>
        public InstallerRegistry Registry => ApplicationViewModel.Registry;
        public IResourceHandler ResourceHandler => ApplicationViewModel.ResourceHandler;
        public IEventLog EventLog => ApplicationViewModel.EventLog;
        public IInstallationParameters InstallationParameters => ApplicationViewModel.InstallationParameters;
        public InstallationDirectories InstallationDirectories => ApplicationViewModel.InstallationDirectories;
        public ExistingInstallationInfo InstallationInformation => ApplicationViewModel.InstallationInformation;
        public Uri MetaServiceUri => ApplicationViewModel.MetaServiceUri;
        public string MetaDomainId => ApplicationViewModel.MetaDomainId;
        public string TssDomainId => ApplicationViewModel.TssDomainId;
        public string TssUser => ApplicationViewModel.TssUser;
        public string NameServer => ApplicationViewModel.NameServer;
        public string Login => ApplicationViewModel.Login;
        public string TssPassword => ApplicationViewModel.TssPassword;
        public string TssRole => ApplicationViewModel.TssRole;
        public string CountryCode => ApplicationViewModel.CountryCode;
        public ServerRole ServerRole => ApplicationViewModel.ServerRole;

        /// <summary>
        /// The license package on disk (Tools\Licenses.aes in the target directory), or null when there is none.
        /// </summary>
        public Uri DiskLicensePackageUri
        {
            get
            {
                // Null-conditional: a missing InstallationDirectories gives null, the same as an
                // empty target directory.
                var targetDirectory = InstallationDirectories?.TargetDirectory;
                if (string.IsNullOrWhiteSpace(targetDirectory))
                {
                    return null;
                }
                // With target directory C:\Lcc this is C:\Lcc\Tools\Licenses.aes; the Uri is
                // returned only when that file exists at the time of the read.
                var path = Path.Combine(targetDirectory, "Tools", "Licenses.aes");
                return File.Exists(path) ? new Uri(path) : null;
            }
        }
        #endregion

        #region Navigation
        /// <summary>
        /// Command creation is left to ApplicationViewModel; a null canExecute is passed on as
        /// given.
        /// </summary>
        public ICommand CreateCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            return ApplicationViewModel.CreateCommand(execute, canExecute);
        }

        public void ChangeViewModel(string viewModelName, Dictionary<string, string> parameters = null)
        {
            ApplicationViewModel.ChangeViewModel(viewModelName, parameters);
        }

        public void ChangeViewModel(IPageViewModel viewModel)
        {
            ApplicationViewModel.ChangeViewModel(viewModel);
        }

        public void ChangePromptViewModel(IPageViewModel viewModel)
        {
            ApplicationViewModel.ChangePromptViewModel(viewModel);
        }

        public void OnTaskException(Task task)
        {
            ApplicationViewModel.OnTaskException(task);
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter raises
        /// PropertyChanged for itself without naming it.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.RaisePropertyChanged(propertyName);
        }
        #endregion

        #region Notifications
        /// <summary>
        /// Without a persistent argument the note stays until it is closed.
        /// </summary>
        public string AddNotification(NotificationType type, string message)
        {
            return AddNotification(null, type, message, true);
        }

        public string AddNotification(NotificationType type, string message, bool persistent)
        {
            return AddNotification(null, type, message, persistent);
        }

        public string AddNotification(NotificationType type, string message, string buttonText, Func<NotificationItem, bool> buttonAction)
        {
            return AddNotification(null, type, message, buttonText, buttonAction);
        }

        /// <summary>
        /// Shows a notification in place of the one with the given id (if still shown); returns the new one's id.
        /// </summary>
        public string AddNotification(string id, NotificationType type, string message, bool persistent)
        {
            return Show(id, new NotificationItem(type, message), persistent);
        }

        /// <summary>
        /// A note with a button is always persistent, so the button stays available until pressed
        /// or closed.
        /// </summary>
        public string AddNotification(string id, NotificationType type, string message, string buttonText, Func<NotificationItem, bool> buttonAction)
        {
            return Show(id, new NotificationItem(type, message, buttonText, buttonAction), true);
        }

        public string AddNotification(string id, NotificationType type, string message, string detail, string buttonText, Func<NotificationItem, bool> buttonAction)
        {
            // An empty or null detail leaves the message alone; otherwise the two are joined with
            // a space, so "Failed." and "Disk full" become "Failed. Disk full".
            return AddNotification(id, type, string.IsNullOrEmpty(detail) ? message : message + " " + detail, buttonText, buttonAction);
        }

        public NotificationItem GetNotification(string id)
        {
            // Ids are compared as strings made by Id.ToString(), matching what Show returns; an
            // unknown or already closed id gives null.
            return Notifications.FirstOrDefault(n => n.Id.ToString() == id);
        }

        public void CloseNotification(string id)
        {
            // Closing an id that is no longer shown does nothing, so a timer firing after a manual
            // close has no effect.
            var notification = GetNotification(id);
            if (notification != null)
            {
                Notifications.Remove(notification);
            }
        }

        public void CloseAllNotifications()
        {
            Notifications.Clear();
        }

        /// <summary>
        /// Runs the notification's button action; the notification closes when the action says so.
        /// </summary>
        public ICommand NotificationButtonCommand => CreateCommand(p =>
        {
            var notification = (NotificationItem)p;
            // A note without an action closes at once; an action returning false keeps the note
            // open.
            if (notification.ButtonAction == null || notification.ButtonAction(notification))
            {
                CloseNotification(notification.Id.ToString());
            }
        }, p => p is NotificationItem);

        public ICommand CloseNotificationCommand => CreateCommand(p => CloseNotification(((NotificationItem)p).Id.ToString()), p => p is NotificationItem);

        private string Show(string replacedId, NotificationItem notification, bool persistent)
        {
            // The replaced note is closed before the new one is added, so the two are never shown
            // together.
            if (!string.IsNullOrEmpty(replacedId))
            {
                CloseNotification(replacedId);
            }
            Notifications.Add(notification);
            var id = notification.Id.ToString();
            if (!persistent)
            {
                // The close runs in a Task.Delay continuation ten seconds later and goes by id, so
                // it does nothing if the note was already closed or replaced.
                Task.Delay(TransientNotificationTime).ContinueWith(t => CloseNotification(id));
            }
            return id;
        }
        #endregion

        #region Window
        public void SetCursorType(Cursor cursor)
        {
            // Mouse.OverrideCursor sets the cursor for the whole application; null returns to the
            // normal cursors.
            OnUiThread(() => Mouse.OverrideCursor = cursor);
        }

        public void FlashApplicationWindow()
        {
            OnUiThread(() =>
            {
                var window = Application.Current?.MainWindow;
                // There is nothing to flash when there is no main window or when it already has
                // focus.
                if (window == null || window.IsActive)
                {
                    return;
                }
                // Size must hold the structure's byte size for FlashWindowEx; Count and Timeout
                // stay zero.
                var info = new FlashWindowInfo
                {
                    Size = (uint)Marshal.SizeOf(typeof(FlashWindowInfo)),
                    Window = new WindowInteropHelper(window).Handle,
                    Flags = FlashAll | FlashUntilForeground
                };
                FlashWindowEx(ref info);
            });
        }

        public void RestartApplication()
        {
            // The new instance is started before this one shuts down on the UI thread.
            Process.Start(Process.GetCurrentProcess().MainModule.FileName);
            OnUiThread(() => Application.Current?.Shutdown());
        }

        private static void OnUiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // Runs inline when there is no WPF application or the caller is already on the UI
            // thread; otherwise Dispatcher.Invoke runs the action there and blocks until it
            // returns.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Flag values for FlashWindowEx, combined with | into FlashWindowInfo.Flags.
        /// </summary>
        private const uint FlashAll = 3;
        private const uint FlashUntilForeground = 12;

        /// <summary>
        /// Sequential layout keeps these fields in their declared order, as the native
        /// FlashWindowEx structure expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FlashWindowInfo
        {
            public uint Size;
            public IntPtr Window;
            public uint Flags;
            public uint Count;
            public uint Timeout;
        }

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FlashWindowInfo info);
        #endregion
    }
}
