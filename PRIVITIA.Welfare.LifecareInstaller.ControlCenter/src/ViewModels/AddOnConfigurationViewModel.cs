/*
 * Backs the add-on configuration page. When the page is shown, a background task reads the
 * existing installation's target directory, database server, login and installed subsystems, and
 * copies them into the shared AddOnConfiguration. A command then checks, on another background
 * task, the core credentials against each domain and the database login against the main server
 * and each domain's server. If no check fails, the installation starts on the UI dispatcher;
 * otherwise each error becomes a notification. While either task runs, its busy flag turns editing
 * and validity off.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.ValidationRules;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class AddOnConfigurationViewModel : LccPageViewModelBase
    {
        /// <summary>
        /// True while OnShow's background task reads the installation parameters.
        /// </summary>
        private bool _isReadingInstallationParameters = false;
        private bool _isValidatingCredentials = false;
        /// <summary>
        /// Read once from the "MetaService" registry key. When it is blank, OnShow reads nothing,
        /// and validation still passes it to ConfigurationManagerHelper.
        /// </summary>
        private readonly string _metaService;
        private string _selectedDomain;
        /// <summary>
        /// These flags are set only inside OnShow's task, so every Show*Editing property stays
        /// false until that task has run.
        /// </summary>
        private bool _populationInstalled = false;
        private bool _familyCareInstalled = false;
        private bool _educationInstalled = false;
        private bool _elderlyCareInstalled = false;
        private bool _ecPlanningInstalled = false;

        public AddOnConfiguration AddOnConfiguration => ApplicationViewModel.AddOnConfiguration;
        public CoreConfiguration CoreConfiguration { get; set; }
        public DatabaseConfiguration DatabaseConfiguration { get; set; }
        public ConcurrentObservableCollection<ComboBoxItem<string>> Domains { get; }

        public override string Name => "AddOnConfiguration";

        public AddOnConfigurationViewModel(ApplicationViewModel applicationViewModel)
            : base(applicationViewModel)
        {
            // The fallback to an empty string keeps _metaService non-null for the
            // IsNullOrWhiteSpace check in OnShow.
            _metaService = Registry.TryReadRegistryKey("MetaService") ?? String.Empty;

            // The first entry pairs the localized "AllDomains" text with a null value. The second
            // uses TssDomainId as both its text and its value.
            Domains = new ConcurrentObservableCollection<ComboBoxItem<string>>()
            {
                new ComboBoxItem<string>(ResourceHandler.GetString("AllDomains"), null),
                new ComboBoxItem<string>(TssDomainId, TssDomainId)
            };

            // Keeps direct references to the nested configurations, so IsValid and validation can
            // reach them without going through AddOnConfiguration.
            DatabaseConfiguration = AddOnConfiguration.DatabaseConfiguration;
            CoreConfiguration = AddOnConfiguration.CoreConfiguration;

            // Re-raises nested changes under prefixed names such as "CoreConfiguration.IsValid",
            // which are the strings listed in IsValid's DependsOnProperty attribute.
            AddOnConfiguration.PropertyChanged += (sender, args) => RaisePropertyChanged("AddOnConfiguration." + args.PropertyName);
            DatabaseConfiguration.PropertyChanged += (sender, args) => RaisePropertyChanged("DatabaseConfiguration." + args.PropertyName);
            CoreConfiguration.PropertyChanged += (sender, args) => RaisePropertyChanged("CoreConfiguration." + args.PropertyName);
        }

        public override void OnShow()
        {
            if (!String.IsNullOrWhiteSpace(_metaService))
            {
                // Runs off the UI thread. Faults that reach the continuation are passed to
                // OnTaskException.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    // Set first, so EnableEditing and IsValid are false for the whole read.
                    IsReadingInstallationParameters = true;

                    CloseAllNotifications();

                    try
                    {
                        AddOnConfiguration.TargetDir = Registry.TryReadRegistryKey("TargetDir");

                        // Always reset the password
                        AddOnConfiguration.CoreConfiguration.Password = String.Empty;

                        AddOnConfiguration.DatabaseConfiguration.ServerInstance = InstallationParameters.GetValue("DatabaseConnect", String.Empty);
                        AddOnConfiguration.DatabaseConfiguration.Login = InstallationParameters.GetValue("SystemDbUser", String.Empty);
                        AddOnConfiguration.DatabaseConfiguration.Password = String.Empty;

                        // Population counts as installed when either Individual or Family is
                        // enabled. For example, Family alone gives true.
                        _populationInstalled = (InstallationParametersUtil.IsEnabled(InstallationParameters, SubSystem.Individual) || InstallationParametersUtil.IsEnabled(InstallationParameters, SubSystem.Family));
                        _familyCareInstalled = InstallationParametersUtil.IsEnabled(InstallationParameters, SubSystem.FamilyCare);
                        _educationInstalled = InstallationParametersUtil.IsEnabled(InstallationParameters, SubSystem.Education);
                        _elderlyCareInstalled = InstallationParametersUtil.IsEnabled(InstallationParameters, SubSystem.ElderlyCare);
                        _ecPlanningInstalled = InstallationParametersUtil.IsEnabled(InstallationParameters, SubSystem.EcPlanning);

                        // Each Enable flag starts at its installed state, so the page starts with
                        // every installed subsystem selected.
                        AddOnConfiguration.EnablePopulation = _populationInstalled;
                        AddOnConfiguration.EnableFamilyCare = _familyCareInstalled;
                        AddOnConfiguration.EnableEducation = _educationInstalled;
                        AddOnConfiguration.EnableElderlyCare = _elderlyCareInstalled;
                        AddOnConfiguration.EnableEcPlanning = _ecPlanningInstalled;
                    }
                    catch (WE.Deploy.Entities.LicenseException licenseException)
                    {
                        // A license failure shows its own message. Any other exception shows the
                        // generic localized text, and its details go only to the event log.
                        EventLog.WriteError(licenseException, "{0}", licenseException.Message);
                        AddNotification(NotificationType.Error, licenseException.Message);
                    }
                    catch (Exception exception)
                    {
                        var error = ResourceHandler.GetString("FailedToAccessTheMetaService");
                        EventLog.WriteError(exception, "{0}: {1}", error, exception.Message);
                        AddNotification(NotificationType.Error, error);
                    }

                    // Clearing the flag re-enables editing and marks the Show*Editing properties
                    // as changed, because they are declared to depend on this flag.
                    IsReadingInstallationParameters = false;
                }).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        public bool IsReadingInstallationParameters
        {
            get
            {
                return _isReadingInstallationParameters;
            }
            set
            {
                if (_isReadingInstallationParameters != value)
                {
                    _isReadingInstallationParameters = value;
                    // Shows the wait cursor while busy and passes null when the flag is cleared.
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsReadingInstallationParameters");
                }
            }
        }

        /// <summary>
        /// Busy flag for the credential check. Its setter works the same way as
        /// IsReadingInstallationParameters.
        /// </summary>
        public bool IsValidatingCredentials
        {
            get
            {
                return _isValidatingCredentials;
            }
            set
            {
                if (_isValidatingCredentials != value)
                {
                    _isValidatingCredentials = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged("IsValidatingCredentials");
                }
            }
        }

        /// <summary>
        /// True when at least one subsystem was found installed.
        /// </summary>
        [DependsOnProperty("ShowPopulationEditing", "ShowFamilyCareEditing", "ShowEducationEditing", "ShowElderlyCareEditing", "ShowEcPlanningEditing")]
        public bool ShowSubSystems => ShowPopulationEditing || ShowFamilyCareEditing || ShowEducationEditing || ShowElderlyCareEditing || ShowEcPlanningEditing;

        [DependsOnProperty("IsValidatingCredentials", "IsReadingInstallationParameters")]
        public bool EnableEditing => !IsValidatingCredentials && !IsReadingInstallationParameters;

        /// <summary>
        /// Declared to depend on IsReadingInstallationParameters because OnShow writes the
        /// installed flags before it clears that flag.
        /// </summary>
        [DependsOnProperty("IsReadingInstallationParameters")]
        public bool ShowPopulationEditing => _populationInstalled;

        [DependsOnProperty("IsReadingInstallationParameters")]
        public bool ShowFamilyCareEditing => _familyCareInstalled;

        [DependsOnProperty("IsReadingInstallationParameters")]
        public bool ShowEducationEditing => _educationInstalled;

        [DependsOnProperty("IsReadingInstallationParameters")]
        public bool ShowElderlyCareEditing => _elderlyCareInstalled;

        [DependsOnProperty("IsReadingInstallationParameters")]
        public bool ShowEcPlanningEditing => _ecPlanningInstalled;

        /// <summary>
        /// Passed unchanged to StartAddOnInstallation. Choosing the first Domains entry gives null.
        /// </summary>
        public string SelectedDomain
        {
            get { return _selectedDomain; }
            set
            {
                if (_selectedDomain != value)
                {
                    _selectedDomain = value;
                    RaisePropertyChanged("SelectedDomain");
                }
            }
        }

        /// <summary>
        /// Delegates to a background task, so the check's login attempts run off the UI thread.
        /// </summary>
        public ICommand ValidateCredentialsAndStartAddOnInstallationCommand => CreateCommand((p) => ThreadedValidateCredentialsAndStartAddOnInstallation());

        private void ThreadedValidateCredentialsAndStartAddOnInstallation()
        {
            System.Threading.Tasks.Task.Factory.StartNew(ValidateCredentialsAndStartAddOnInstallation).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Runs on a worker thread. It collects every failure before deciding, so the user sees all
        /// errors at once instead of only the first.
        /// </summary>
        private void ValidateCredentialsAndStartAddOnInstallation()
        {
            CloseAllNotifications();
            // Setting this flag disables editing and IsValid until the finally block clears it.
            IsValidatingCredentials = true;
            try
            {
            var errorList = new List<string>();

            using (new MinimumWorkerTime())
            {
                var configurationManagerHelper = new ConfigurationManagerHelper(_metaService);

                // Tries the same core login, password and role against each domain named in the
                // installation parameters. Each domain is resolved through the meta service.
                foreach (var domainName in InstallationParameters.DomainNames)
                {
                    var domain = configurationManagerHelper.GetDomain(InstallationParametersUtil.GetMetaDomain(InstallationParameters, domainName));

                    if (!CoreServerLoginHelper.TryLogin(
                        InstallationParametersUtil.GetServerRole(InstallationParameters),
                        ResourceHandler,
                        EventLog,
                        domain,
                        CoreConfiguration.Login,
                        CoreConfiguration.Password,
                        CoreConfiguration.Role,
                        out string error))
                    {
                        errorList.Add(error);
                    }
                }

                // The user's main database server is checked first. Per-domain servers are checked
                // only if that check passes, so with two domains and a failing main server the
                // list gets one database error, not three.
                var databaseConnectionRule = new MssqlConnectionRule();

                var databaseValidationResult = databaseConnectionRule.Validate(AddOnConfiguration.DatabaseConfiguration, null);

                if (!databaseValidationResult.IsValid)
                {
                    var error = string.Format(ResourceHandler.GetString("FailedToLogInToTheDatabaseServer"), AddOnConfiguration.DatabaseConfiguration.ServerInstance);
                    errorList.Add(error);
                    EventLog.WriteError($"{error}  {databaseValidationResult.ErrorContent}");
                }
                else
                {
                    foreach (var domainName in InstallationParameters.DomainNames)
                    {
                        var databaseConfiguration = new DatabaseConfiguration()
                        {
                            ServerInstance = InstallationParametersUtil.GetWithGlobalFallback(InstallationParameters, domainName, "DatabaseConnect", string.Empty),
                            Login = AddOnConfiguration.DatabaseConfiguration.Login, Password = AddOnConfiguration.DatabaseConfiguration.Password
                        };

                        if (!databaseConnectionRule.Validate(databaseConfiguration, null).IsValid)
                        {
                            errorList.Add(ResourceHandler.GetString("FailedToLogInToTheDatabaseServer", InstallationParametersUtil.GetWithGlobalFallback(InstallationParameters, domainName, "DatabaseConnect", string.Empty)));
                        }
                    }
                }
            }

            // Starts the installation only when no core or database check reported an error.
            if (errorList.Count == 0)
            {
                // Invoke runs the start on the UI thread and waits for it. The null-conditional
                // calls skip the start when there is no current Application or dispatcher.
                Application.Current?.Dispatcher?.Invoke(new Action(() =>
                {
                    ApplicationViewModel.StartAddOnInstallation(SelectedDomain, AddOnConfiguration.EnablePopulation, AddOnConfiguration.EnableFamilyCare, AddOnConfiguration.EnableEducation, AddOnConfiguration.EnableElderlyCare, AddOnConfiguration.EnableEcPlanning);
                }));
            }
            else
            {
                foreach (var error in errorList)
                {
                    AddNotification(NotificationType.Error, error);
                }
            }

            }
            finally
            {
                // Runs even if a check throws, so editing is always re-enabled after validation.
                IsValidatingCredentials = false;
            }
        }

        /// <summary>
        /// The page is valid only when neither background task is running and both nested
        /// configurations report themselves valid.
        /// </summary>
        [DependsOnProperty("CoreConfiguration.IsValid", "DatabaseConfiguration.IsValid", "IsReadingInstallationParameters", "IsValidatingCredentials")]
        public bool IsValid => !IsReadingInstallationParameters && !IsValidatingCredentials && CoreConfiguration.IsValid && DatabaseConfiguration.IsValid;
    }
}
