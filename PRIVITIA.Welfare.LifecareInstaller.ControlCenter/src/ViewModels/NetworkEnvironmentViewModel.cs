/*
 * Loads the network environments from the environment gateway into an observable collection that
 * the grid sees through a default collection view, and turns each environment's Role value into
 * five check flags. From the grid, the user can delete an environment or save the edited role
 * flags back to configuration. Both actions write through a writer for "*", flush, and then reload
 * the list, so the grid always shows what was stored. OnShow runs the load on a background task.
 * IsLoadingEnvironments drives the wait cursor and, through EnableUserInterface, disables the page
 * while loading.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    internal class NetworkEnvironmentViewModel:LccPageViewModelBase
    {
        /// <summary>
        /// Backing list behind _networkEnvironments. UpdateEnvironment clears and refills it, the
        /// delete command checks membership in it, and SaveRole writes one role entry for each item
        /// in it.
        /// </summary>
        private readonly PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure.ConcurrentObservableCollection<NetworkEnvironment> _networkEnvironment;

        /// <summary>
        /// Default view for _networkEnvironment from CollectionViewSource, so every binding to
        /// NetworkEnvironments shares one view of the same list.
        /// </summary>
        private readonly ICollectionView _networkEnvironments;

        private DataGrid _environmentsGrid;

        /// <summary>
        /// Set to true in the constructor, so the page stays disabled until the first load
        /// completes.
        /// </summary>
        private bool _isLoadingEnvironments;

        public IConfigurationItem item;

        public ICollectionView NetworkEnvironments
        {
            get
            {
                return _networkEnvironments;
            }
        }

        /// <summary>
        /// Derived as the inverse of IsLoadingEnvironments, which the attribute names as its source
        /// property.
        /// </summary>
        [DependsOnProperty("IsLoadingEnvironments")]
        public bool EnableUserInterface
        {
            get
            {
                return !IsLoadingEnvironments;
            }
        }
        public override string Name
        {
            get
            {
                return $"NetworkEnvironment";
            }
        }

        public bool IsLoadingEnvironments
        {
            get
            {
                return _isLoadingEnvironments;
            }
            set
            {
                // Only a real change switches the cursor and raises the notification; assigning
                // the same value does nothing.
                if (_isLoadingEnvironments != value)
                {
                    _isLoadingEnvironments = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsLoadingEnvironments");
                }
            }
        }

        public NetworkEnvironmentViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            // Assigned to the field directly, so construction changes no cursor and raises no
            // notification.
            _isLoadingEnvironments = true;
            _networkEnvironment = new PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure.ConcurrentObservableCollection<NetworkEnvironment>();
            _networkEnvironments = CollectionViewSource.GetDefaultView(_networkEnvironment);
        }

        /// <summary>
        /// Runs on the task started by OnShow, and synchronously at the end of delete and save. The
        /// list is cleared first, so after a failure it stays empty and shows an error
        /// notification. The exception is logged and not rethrown, which lets IsLoadingEnvironments
        /// fall back to false on both paths.
        /// </summary>
        private void UpdateEnvironment()
        {
            CloseAllNotifications();
            IsLoadingEnvironments = true;
            try
            {
                _networkEnvironment.Clear();
                // ToArray reads the whole listing before any item is added, so a failure while
                // listing adds nothing to the cleared collection.
                var environments = ApplicationViewModel.GatewayFactory.GetEnvironmentGatewayNoCache(MetaDomainId).ListEnvironmentNetworks().ToArray();
                foreach (var environment in environments)
                {
                    // Each flag tests Role for one role name; for example, Role "PaaS,Compute,"
                    // sets CheckPaas and CheckCompute and leaves the other three false.
                    environment.CheckPaas = environment.Role.Contains("PaaS");
                    environment.CheckCompute = environment.Role.Contains("Compute");
                    environment.CheckIntra = environment.Role.Contains("Intranet");
                    environment.CheckPublic = environment.Role.Contains("Public");
                    environment.CheckPrivate = environment.Role.Contains("Private");
                    _networkEnvironment.Add(environment);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteError(ex, "{0}", ex.Message);
                AddNotification(NotificationType.Error, "Failed to load environment", false);
            }
            IsLoadingEnvironments = false;
        }

        public void RegisterEnvironmentsGrid(DataGrid environmentsGrid)
        {
            _environmentsGrid = environmentsGrid;
        }


        public override void OnShow()
        {
            // Loads off the UI thread; the continuation runs only when the task faults, which
            // covers errors outside UpdateEnvironment's own try.
            Task.Factory.StartNew(UpdateEnvironment)
                .ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private bool HaveEnvironment(NetworkEnvironment environment)
        {
            return _networkEnvironment.Contains(environment);
        }

        public ICommand DeleteEnvironmentCommand
        {
            get
            {
                // Each read of the property builds a new command. CanExecute allows deletion only
                // for an item that is still in the list.
                return CreateCommand(param => DeleteEnvironment((NetworkEnvironment)param), param => HaveEnvironment((NetworkEnvironment)param));
            }
        }


        /// <summary>
        /// Searches every network under Common.Services.MemoryCache.Networks in the system domain
        /// configuration and removes each host entry whose raw value equals the environment's Name.
        /// It then removes the environment's Name and Role keys, which are keyed by Id, and reloads
        /// the list on the current thread.
        /// </summary>
        private void DeleteEnvironment(NetworkEnvironment environment)
        {
            var writer = ApplicationViewModel.GatewayFactory.GetWriter("*");
            var rootConfig = ConfigurationManager.GetReader(ConfigurationManager.SystemDomainId);
            foreach (var item in rootConfig["Common.Services.MemoryCache.Networks"])
            {
                var hostConfigName = $"Common.Services.MemoryCache.Networks.{item.Name}.Hosts";
                // Networks that have no Hosts key are skipped.
                if (rootConfig.ContainsKey(hostConfigName))
                {
                    foreach (var itemHost in rootConfig[hostConfigName])
                    {
                        // The host entry's key is looked up again to get the entry that carries
                        // RawValue and Key.
                        var Host = rootConfig[itemHost.Key];
                        if (Host.RawValue.Equals(environment.Name))
                        {
                            writer.RemoveValue("*-*", Host.Key ?? string.Empty);
                            writer.Flush();
                        }
                    }
                }
            }
            writer.RemoveValue("*-*", $"Houston.Environment.Hosts.{environment.Id}.Name");
            writer.RemoveValue("*-*", $"Houston.Environment.Hosts.{environment.Id}.Role");
            writer.Flush();
            UpdateEnvironment();
        }

        public ICommand SaveRoleCommand
        {
            get
            {
                return CreateCommand(param => SaveRole());
            }
        }

        /// <summary>
        /// Writes a role string for every environment in the list, not only the edited ones. The
        /// roles go in a fixed order (PaaS, Private, Intranet, Public, Compute), each followed by a
        /// comma, so CheckPaas plus CheckPublic gives "PaaS,Public,". A single Flush follows, and
        /// the reload then rebuilds the flags from the stored values.
        /// </summary>
        private void SaveRole()
        {              
            var roleValue = "";
            var writer = ApplicationViewModel.GatewayFactory.GetWriter("*");
            foreach (var environment in _networkEnvironment)
            {
                if (environment.CheckPaas)
                    roleValue += "PaaS,";
                if (environment.CheckPrivate)
                    roleValue += "Private,";
                if (environment.CheckIntra)
                    roleValue += "Intranet,";
                if (environment.CheckPublic)
                    roleValue += "Public,";
                if (environment.CheckCompute)
                    roleValue += "Compute,";
                writer.AddValue("*-*", State.Active, $"Houston.Environment.Hosts.{environment.Id}.Role", roleValue);
                // Resets the buffer for each environment so roles do not carry over; in C#,
                // concatenating onto null yields just the appended text.
                roleValue = null;
            }
            writer.Flush();
            UpdateEnvironment();        
        }

    }
}
