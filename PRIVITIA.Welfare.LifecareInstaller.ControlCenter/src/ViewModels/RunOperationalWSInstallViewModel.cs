/*
 * Backs a WPF page that lists operational web service endpoints from the meta endpoint repository,
 * one row per endpoint host. It installs each row for the chosen domain with the entered database
 * credentials. OnShow fills in the SQL source from the installation parameters and reloads the
 * list on a background task. The run also happens in the background and sets IsRunning while it
 * lasts. Failures are counted per row, written to the audit log and reported together in one
 * notification.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Runs the installation step of the operational web services the IIS applications registered in meta:
    /// for every domain ("*") or for the current meta domain, with the database administrator's credentials given.
    /// </summary>
    public class RunOperationalWSInstallViewModel : LccPageViewModelBase
    {
        /// <summary>
        /// Set as the default in the constructor, so the run command needs only loaded endpoints to
        /// become enabled.
        /// </summary>
        private const string AllDomains = "*";
        private bool _isRunning;

        public RunOperationalWSInstallViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            // LoadEndpoints fills this from a background task while the page is bound to it.
            Endpoints = new ConcurrentObservableCollection<InstallEndpoint>();
            Credentials = new DatabaseSourceAndAdminCredentials();
            Domain = AllDomains;
        }

        public override string Name => "RunOperationalWSInstall";

        public ConcurrentObservableCollection<InstallEndpoint> Endpoints { get; }
        public DatabaseSourceAndAdminCredentials Credentials { get; }

        /// <summary>
        /// "*" installs for every domain, a meta domain id for that domain only.
        /// </summary>
        public string Domain { get; set; }

        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (_isRunning != value)
                {
                    _isRunning = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged();
                }
            }
        }

        public ICommand RunInstallCommand => CreateCommand(
            p => Task.Factory.StartNew(RunInstall).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted),
            p => !IsRunning && Endpoints.Count > 0 && !string.IsNullOrWhiteSpace(Domain));

        public override void OnShow()
        {
            // Filled in only while still empty, so a source the user typed is kept when the page
            // is shown again.
            if (string.IsNullOrEmpty(Credentials.SqlSource) && InstallationParameters != null)
            {
                Credentials.SqlSource = InstallationParameters.GetValue("DatabaseConnect", string.Empty);
            }
            Task.Factory.StartNew(LoadEndpoints).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void LoadEndpoints()
        {
            CloseAllNotifications();
            // Cleared before reading, so each showing rebuilds the list instead of adding
            // duplicate rows.
            Endpoints.Clear();
            try
            {
                var repository = new MetaEndpointRepository(ConfigurationManager.Instance);
                // Sorted by name so the rows of one endpoint stay together and appear in
                // alphabetical order.
                foreach (var endpoint in repository.ReadEndpointsByType(null).OrderBy(e => e.Name))
                {
                    OperationalWsType type;
                    // Endpoints whose Type is null or does not parse as an OperationalWsType are
                    // skipped. Enum.TryParse also accepts numeric strings, so a Type of "2" passes
                    // this check.
                    if (endpoint.Type == null || !Enum.TryParse(endpoint.Type, out type))
                    {
                        continue;
                    }
                    foreach (var host in endpoint.Hosts)
                    {
                        // One row per host: an endpoint Foo with hosts h1 and h2 yields rows "Foo
                        // (h1)" and "Foo (h2)".
                        Endpoints.Add(new InstallEndpoint($"{endpoint.Name} ({host.HostName})", host.EndpointAddress.ToString(), endpoint.Type, host.Authenticate));
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure partway through keeps the rows that were added before it.
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadEndpoints"), false);
            }
        }

        private void RunInstall()
        {
            CloseAllNotifications();
            IsRunning = true;
            // Takes a snapshot, so a reload on another thread during the run does not change the
            // list being looped over.
            var endpoints = Endpoints.ToList();
            // All rows are marked pending first, so the page shows which ones are still waiting.
            endpoints.ForEach(e => e.SetPending());
            var gateway = ApplicationViewModel.GatewayFactory.GetOperationalWsGateway(InstallationDirectories);
            var audit = ApplicationViewModel.AuditLog;
            audit.AddInformation("Domain", Domain);
            var failures = 0;
            foreach (var endpoint in endpoints)
            {
                try
                {
                    // A result without Success counts as a failure. A thrown exception is counted
                    // in the catch, where the row is also marked failed.
                    if (!endpoint.RunInstall(gateway, Domain, Credentials).Success)
                    {
                        failures++;
                    }
                }
                catch (Exception ex)
                {
                    failures++;
                    endpoint.SetFailure();
                    EventLog.WriteError(ex, "Installation of {0} failed: {1}", endpoint.Name, ex.Message);
                }
            }
            // Cleared before auditing and notifying, so the command re-enables as soon as the loop
            // ends.
            IsRunning = false;
            audit.Log(failures == 0 ? AuditStatus.Success : AuditStatus.Error, "Installation", "RunOperationalWSInstall");
            if (failures == 0)
            {
                AddNotification(NotificationType.Success, ResourceHandler.GetString("OperationalWSInstallSucceeded"), false);
            }
            else
            {
                // The failure count is the format argument; for example, 2 failed rows out of 5
                // report 2.
                AddNotification(NotificationType.Error, ResourceHandler.GetString("OperationalWSInstallFailed", failures));
            }
        }
    }
}
