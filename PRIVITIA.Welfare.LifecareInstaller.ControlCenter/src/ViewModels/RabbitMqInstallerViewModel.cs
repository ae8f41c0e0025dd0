/*
 * Backs a WPF page that loads the RabbitMQ configuration from the installation parameters when
 * shown. From there the user can check a connection through a separate console executable or save
 * the settings. Every operation goes through Run, which executes it on a background task, clears
 * old notifications and holds IsBusy true while it runs. Run also turns any exception into a
 * logged error notification. Both commands are enabled only while nothing is running and the
 * configuration reports itself valid.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Shows the RabbitMQ settings of the system domain, checks a connection with them through the RabbitMQ
    /// console in the installation's tools, and saves them (the console's verified version with them).
    /// </summary>
    public class RabbitMqInstallerViewModel : LccPageViewModelBase
    {
        /// <summary>
        /// ValidateConnection looks for this file in the installation tools directory and reports
        /// an error notification if it is not there.
        /// </summary>
        private const string ConsoleFileName = "PRIVITIA.Welfare.LifecareInstaller.RabbitMq.Console.exe";
        private bool _isBusy;
        private RabbitMqConfiguration _configuration;

        public RabbitMqInstallerViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            // Starts with an empty object so the commands' IsValid checks have something to call
            // before OnShow's load has finished.
            _configuration = new RabbitMqConfiguration();
        }

        public override string Name => "RabbitMqInstaller";

        public RabbitMqConfiguration Configuration
        {
            get { return _configuration; }
            private set
            {
                _configuration = value;
                RaisePropertyChanged();
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                // Only a real change switches the cursor and raises the notification, so setting
                // the same value again does nothing.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Each read of these properties calls CreateCommand again rather than returning a stored
        /// command.
        /// </summary>
        public ICommand ValidateConnectionCommand => CreateCommand(p => Run(ValidateConnection), p => !IsBusy && Configuration.IsValid());
        public ICommand SaveCommand => CreateCommand(p => Run(Save), p => !IsBusy && Configuration.IsValid());

        public override void OnShow()
        {
            // The load also goes through Run, so it shows the wait cursor, and a read failure
            // becomes an error notification instead of an unhandled exception.
            Run(() => Configuration = new InstallationParametersMeta().GetRabbitMqConfiguration());
        }

        private void Run(Action action)
        {
            // The body runs off the UI thread. Its own catch handles failures inside action, so
            // the OnlyOnFaulted continuation only sees exceptions thrown by the notification or
            // busy-state calls.
            Task.Factory.StartNew(() =>
            {
                CloseAllNotifications();
                IsBusy = true;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    EventLog.WriteError(ex, "{0}", ex.Message);
                    AddNotification(NotificationType.Error, ResourceHandler.GetString("RabbitMqActionFailed", ex.Message), false);
                }
                finally
                {
                    // In finally so the busy state and wait cursor are cleared after a failure
                    // too, which re-enables the commands.
                    IsBusy = false;
                }
            }).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void ValidateConnection()
        {
            var consolePath = Path.Combine(InstallationDirectories.InstallationToolsDirectory, ConsoleFileName);
            if (!File.Exists(consolePath))
            {
                AddNotification(NotificationType.Error, ResourceHandler.GetString("RabbitMqConsoleNotFound", consolePath));
                return;
            }
            var console = new RabbitMqConsole(consolePath, Configuration.HostName, Configuration.UseTls, Configuration.WelfareVirtualHostName,
                Configuration.WelfareUserName, Configuration.WelfarePassword);
            string result;
            // On false, result holds the message that becomes the error notification text.
            if (console.ValidateConnection(out result))
            {
                AddNotification(NotificationType.Success, ResourceHandler.GetString("RabbitMqConnectionVerified", RabbitMqConsole.Version));
            }
            else
            {
                AddNotification(NotificationType.Error, result);
            }
        }

        private void Save()
        {
            var audit = ApplicationViewModel.AuditLog;
            // Only the host name is recorded as audit information for this save.
            audit.AddInformation("HostName", Configuration.HostName);
            var parameters = new InstallationParametersMeta();
            parameters.AddRabbitMqConfiguration(Configuration);
            parameters.Save(null);
            // Reached only if Save returns normally; if it throws, Run's catch reports the failure
            // and no success is audited.
            audit.Log(AuditStatus.Success, "Configuration", "RabbitMq-Save");
            AddNotification(NotificationType.Success, ResourceHandler.GetString("ConfigurationSaved"), false);
        }
    }
}
