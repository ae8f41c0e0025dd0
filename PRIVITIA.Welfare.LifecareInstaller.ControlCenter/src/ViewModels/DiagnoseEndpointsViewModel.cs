/*
 * Shows the diagnostic endpoints read from meta and runs their diagnostics on demand. OnShow
 * reloads the Endpoints list on a background task, and RunDiagnosticsCommand starts RunDiagnostics
 * on another. Both post their outcome as notifications and pass task faults to OnTaskException.
 * IsRunning marks a run in progress, shows the wait cursor and blocks a second run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using DiagnosticEndpoint = PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models.DiagnosticEndpoint;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Lists the diagnostic endpoints the installed IIS applications registered in meta (one per host), and runs
    /// their diagnostics one after the other for the current meta domain.
    /// </summary>
    public class DiagnoseEndpointsViewModel : LccPageViewModelBase
    {
        private bool _isRunning;

        public DiagnoseEndpointsViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            Endpoints = new ConcurrentObservableCollection<DiagnosticEndpoint>();
        }

        public override string Name => "DiagnoseEndpoints";

        public ConcurrentObservableCollection<DiagnosticEndpoint> Endpoints { get; }

        /// <summary>
        /// Raises PropertyChanged and switches the cursor only when the value really changes.
        /// </summary>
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

        /// <summary>
        /// Built anew on each read; it can run only when no run is in progress and at least one
        /// endpoint is listed.
        /// </summary>
        public ICommand RunDiagnosticsCommand => CreateCommand(
            p => Task.Factory.StartNew(RunDiagnostics).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted),
            p => !IsRunning && Endpoints.Count > 0);

        public override void OnShow()
        {
            Task.Factory.StartNew(LoadEndpoints).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void LoadEndpoints()
        {
            CloseAllNotifications();
            // Cleared first so that showing the page again does not list endpoints twice.
            Endpoints.Clear();
            try
            {
                var repository = new MetaEndpointRepository(ConfigurationManager.Instance);
                // Sorted by endpoint name, so the list order does not depend on the order meta
                // returns.
                foreach (var endpoint in repository.ReadEndpointsByType(null).OrderBy(e => e.Name))
                {
                    // Only the endpoints with a type of diagnostics can be diagnosed.
                    OperationalWsType type;
                    if (endpoint.Type == null || !Enum.TryParse(endpoint.Type, out type))
                    {
                        continue;
                    }
                    foreach (var host in endpoint.Hosts)
                    {
                        // One row per host: an endpoint Core with hosts A and B gives the rows
                        // Core (A) and Core (B).
                        Endpoints.Add(new DiagnosticEndpoint($"{endpoint.Name} ({host.HostName})", host.EndpointAddress.ToString(), endpoint.Type, host.Authenticate));
                    }
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadEndpoints"), false);
            }
        }

        private void RunDiagnostics()
        {
            CloseAllNotifications();
            IsRunning = true;
            // A copy is run, so the loop is not disturbed if Endpoints changes meanwhile; every
            // row is set pending before any is diagnosed.
            var endpoints = Endpoints.ToList();
            endpoints.ForEach(e => e.SetPending());
            var gateway = ApplicationViewModel.GatewayFactory.GetOperationalWsGateway(InstallationDirectories);
            var failures = 0;
            foreach (var endpoint in endpoints)
            {
                // A false result and an exception both count as a failure and the loop goes on:
                // with five endpoints, one returning false and one throwing, failures is 2.
                try
                {
                    if (!endpoint.PerformDiagnostics(gateway, MetaDomainId))
                    {
                        failures++;
                    }
                }
                catch (Exception ex)
                {
                    failures++;
                    EventLog.WriteError(ex, "Diagnostics of {0} failed: {1}", endpoint.Name, ex.Message);
                }
            }
            // Cleared before the result is shown, which enables the command again.
            IsRunning = false;
            if (failures == 0)
            {
                AddNotification(NotificationType.Success, ResourceHandler.GetString("AllEndpointsDiagnosedSuccessfully"), false);
            }
            else
            {
                // Uses the persistent overload, so the failure count stays until closed, while the
                // success note closes itself.
                AddNotification(NotificationType.Error, ResourceHandler.GetString("EndpointsFailedDiagnostics", failures));
            }
        }
    }
}
