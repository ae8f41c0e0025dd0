/*
 * Holds the session state shared by the control center pages: server and login settings, TSS
 * credentials, the installation context and the add-on configuration. It also holds the ordered
 * list of pages and opens on the first one. Gateway access goes through an IGatewayFactory, which
 * is handed the TSS user each time that property is set. StartAddOnInstallation creates a progress
 * page and gives it to an installation helper. It shows that page, and switches to a summary page
 * when the helper's completion callback runs.
 */
using System;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.ViewModels;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using WE.Deploy.DAL;
using WE.Deploy.Manifests;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class ApplicationViewModel : ApplicationViewModelBase
    {
        #region Properties
        /// <summary>
        /// Static, so all instances share it. It is checked again on every read of AuditLog.
        /// </summary>
        public static bool AuditLogDisabled { get; set; }

        public string WindowTitle
        {
            get { return string.IsNullOrWhiteSpace(_windowTitle) ? ResourceHandler.GetString("LifecareControlCenter") : _windowTitle; }
            set { _windowTitle = value; RaisePropertyChanged("WindowTitle"); }
        }

        public string SecurityServer { get; set; }
        public string NameServer { get; set; }
        public string Login { get; set; }
        public string TssPassword { get; set; }
        public string TssRole { get; set; }

        /// <summary>
        /// The setter also pushes the value into GatewayFactory. GatewayFactory is assigned in the
        /// constructor, so setting this after construction (including in an object initializer)
        /// reaches the factory.
        /// </summary>
        public string TssUser
        {
            get { return _tssUser; }
            set
            {
                _tssUser = value;
                GatewayFactory.TssUser = value;
            }
        }

        public string TssDomainId { get; set; }
        public Uri MetaServiceUri { get; set; }
        public string MetaDomainId { get; set; }
        public string CustomerId { get; set; }
        public string CountryCode { get; set; }
        public ServerRole ServerRole { get; set; }

        /// <summary>
        /// Asks the factory for the URI on every read. It is true only when the URI exists and its
        /// host matches one of the two fixed names, ignoring case. Any other host, or a null URI,
        /// gives false.
        /// </summary>
        public bool IsProductionEnvironment
        {
            get
            {
                var dbUri = GatewayFactory.GetPackageDatabaseUri();

                return dbUri != null &&
                       (dbUri.Host.Equals("live.packages.example", StringComparison.InvariantCultureIgnoreCase) ||
                        dbUri.Host.Equals("prod-packages.service.example", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public ExecutionContext ExecutionContext { get; set; }
        public IInstallationParameters InstallationParameters { get; set; }
        public InstallationDirectories InstallationDirectories { get; set; }
        public ExistingInstallationInfo InstallationInformation { get; set; }
        public AddOnConfiguration AddOnConfiguration { get; private set; }
        public IGatewayFactory GatewayFactory { get; private set; }
        private string _windowTitle;
        private string _tssUser;
        #endregion
        #region Methods
        /// <summary>
        /// A null gatewayFactory falls back to a new GatewayFactory. Resource handler and event log
        /// nulls are passed straight to the base class.
        /// </summary>
        public ApplicationViewModel(InstallerRegistry registry, IResourceHandler resourceHandler = null, IEventLog eventLog = null, IGatewayFactory gatewayFactory = null)
            : base(registry, resourceHandler, eventLog)
        {
            AddOnConfiguration = new AddOnConfiguration();
            GatewayFactory = gatewayFactory ?? new GatewayFactory();

            PageViewModels.Add(new StartViewModel(this));
            PageViewModels.Add(new CategoriesViewModel(this));
            PageViewModels.Add(new DatabaseViewModel(this));
            PageViewModels.Add(new FeaturesViewModel(this));
            PageViewModels.Add(new ConfigurationViewModel(this));
            PageViewModels.Add(new LogsViewModel(this));
            PageViewModels.Add(new InstallationViewModel(this));
            PageViewModels.Add(new MaintenanceViewModel(this));
            PageViewModels.Add(new MovableIisApplicationsViewModel(this));
            PageViewModels.Add(new ExclusiveModeViewModel(this));
            PageViewModels.Add(new DiagnoseEndpointsViewModel(this));
            PageViewModels.Add(new BrowseSysLogViewModel(this));
            PageViewModels.Add(new MessageGatewayTestViewModel(this));
            PageViewModels.Add(new GemFlagsViewModel(this));
            PageViewModels.Add(new ExportLogsViewModel(this));
            PageViewModels.Add(new AddMissingTssWorkstationsViewModel(this));
            PageViewModels.Add(new MetaServiceExportViewModel(this));
            PageViewModels.Add(new NetworkEnvironmentViewModel(this));
            PageViewModels.Add(new AccessDnsServiceViewModel(this));
            PageViewModels.Add(new RunOperationalWSInstallViewModel(this));
            PageViewModels.Add(new BrowseAuditLogViewModel(this));
            PageViewModels.Add(new CertificateForSAMLconfigChangeViewModel(this));
            PageViewModels.Add(new CurrentPackagesViewModel(this));
            PageViewModels.Add(new WebSiteDirectoryPermissionViewModel(this));
            PageViewModels.Add(new PathToolViewModel(this));
            PageViewModels.Add(new RabbitMqInstallerViewModel(this));

            // Index 0 is the StartViewModel added first, so reordering the list changes the
            // opening page.
            ChangeViewModel(PageViewModels[0]);
        }

        /// <summary>
        /// Needs InstallationDirectories and InstallationParameters to be set beforehand, because
        /// the manifest is loaded from InstallationDirectories.ManifestDirectory on every call.
        /// Each call creates a new progress page, helper and manifest.
        /// </summary>
        public void StartAddOnInstallation(string domain, bool population, bool familyCare, bool education, bool elderlyCare, bool ecPlanning)
        {
            var viewModel = new AddOnProgressViewModel(this);
            var manifest = new ManifestRepository().Load(InstallationDirectories.ManifestDirectory);
            var helper = new AddOnInstallationHelper(ResourceHandler, AddOnConfiguration, InstallationParameters, viewModel, manifest);
            helper.Start(domain, population, familyCare, education, elderlyCare, ecPlanning, () =>
            {
                // The summary page receives the same progress view model, so it shows that run's
                // errors and log path.
                ChangeViewModel(new AddOnSummaryViewModel(this, viewModel));
            });

            ChangeViewModel(viewModel);
        }

        /// <summary>
        /// Builds a new object on every read. A NullAuditLog is returned when AuditLogDisabled is
        /// set. The cast gives both branches of the conditional the common type IAuditLog.
        /// </summary>
        public IAuditLog AuditLog
        {
            get
            {
                return AuditLogDisabled
                    ? new NullAuditLog()
                    : new PRIVITIA.Welfare.Common.Log.AuditLog(ExecutionContext) as IAuditLog;
            }
        }
        #endregion
    }
}
