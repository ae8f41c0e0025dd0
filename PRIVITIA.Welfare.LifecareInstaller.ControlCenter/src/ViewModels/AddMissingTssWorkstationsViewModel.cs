/*
 * Loads the installation's workstations from a TSS workstation gateway into a bindable list, and
 * sends the ones not yet added back to that gateway. Loading and adding each run as background
 * tasks. While either runs, IsLoading is set, which shows the wait cursor and disables the add
 * command. Each add attempt is recorded in the audit log with the names sent and a success or
 * error status. It is then followed by a reload, so the list shows the state after the attempt.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Lists the servers of the installation and whether TSS knows them as workstations of the LocalUser role;
    /// adds the missing ones.
    /// </summary>
    public class AddMissingTssWorkstationsViewModel : LccPageViewModelBase
    {
        private bool _isLoading;

        public AddMissingTssWorkstationsViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            Workstations = new ConcurrentObservableCollection<TssWorkstation>();
        }

        public override string Name => "AddMissingTssWorkstations";

        public ConcurrentObservableCollection<TssWorkstation> Workstations { get; }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Enabled only when no work is running and at least one listed workstation has Added set
        /// to false.
        /// </summary>
        public ICommand AddWorkstationsCommand => CreateCommand(
            p => Task.Factory.StartNew(AddMissingWorkstations).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted),
            p => !IsLoading && Workstations.Any(w => !w.Added));

        public override void OnShow()
        {
            Task.Factory.StartNew(() =>
            {
                CloseAllNotifications();
                LoadWorkstations();
            }).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private IWorkstationGateway GetGateway()
        {
            // A new gateway is requested on each call, built from the page's TSS name server,
            // login, password, domain id and role.
            return ApplicationViewModel.GatewayFactory.GetWorkstationGateway(NameServer, Login, TssPassword, TssDomainId, TssRole);
        }

        private void LoadWorkstations()
        {
            IsLoading = true;
            try
            {
                Workstations.Clear();
                foreach (var workstation in GetGateway().GetWorkstations())
                {
                    Workstations.Add(workstation);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadTssWorkstations"), false);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void AddMissingWorkstations()
        {
            CloseAllNotifications();
            IsLoading = true;
            var audit = ApplicationViewModel.AuditLog;
            try
            {
                // Copied to a list before the call, so the names audited and the workstations sent
                // are the same set.
                var missing = Workstations.Where(w => !w.Added).ToList();
                // The names are joined by commas, for example "srv1,srv2" for two missing servers.
                audit.AddInformation("Workstations", string.Join(",", missing.Select(w => w.Name)));
                // The gateway reports success as true. A false result and an exception both give
                // the error audit status and the error notification.
                if (GetGateway().AddWorkstations(missing))
                {
                    audit.Log(AuditStatus.Success, "Configuration", "AddMissingTssWorkstations");
                    AddNotification(NotificationType.Success, ResourceHandler.GetString("TssWorkstationsAdded"), false);
                }
                else
                {
                    audit.Log(AuditStatus.Error, "Configuration", "AddMissingTssWorkstations");
                    AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToAddTssWorkstations"), false);
                }
            }
            catch (Exception ex)
            {
                audit.Log(AuditStatus.Error, "Configuration", "AddMissingTssWorkstations");
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToAddTssWorkstations"), false);
            }
            finally
            {
                IsLoading = false;
            }
            // Runs after finally, whatever the outcome. LoadWorkstations does not close
            // notifications, so the add result stays visible; a failed reload adds its own error
            // beside it.
            LoadWorkstations();
        }
    }
}
