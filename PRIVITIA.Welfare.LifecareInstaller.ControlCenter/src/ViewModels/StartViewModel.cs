/*
 * Runs the login page. When shown, it loads the list of domains from a meta service address read
 * from the registry, on a background task. When the command runs, it logs in to the chosen domain
 * and, if that works, fills the shared application view model with the session, domain and
 * installation settings, then changes page. Errors in either step are logged or turned into error
 * notifications rather than passed on. The two busy flags, the domain list and the IDataErrorInfo
 * checks decide whether the input fields and the login button are enabled. The busy flags also
 * switch the wait cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Exceptions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Meta;
using WE.Api.Client.Models;
using System.Collections.ObjectModel;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    public class StartViewModel : LccPageViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Read once in the constructor. It is an empty string when the registry key is missing,
        /// and OnShow treats that as no meta service configured.
        /// </summary>
        private readonly string _metaService;
        /// <summary>
        /// A concurrent collection because UpdateDomainList fills it from a background task while
        /// the view is bound to it.
        /// </summary>
        private readonly ConcurrentObservableCollection<Domain> _domainList;
        private string _login;
        private string _password;
        private bool _isValidatingCredentials;
        private bool _isReadingFromMetaService;
        private Domain _selectedDomain;

        public override string Name
        {
            get
            {
                return "Start";
            }
        }

        public StartViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            _domainList = new ConcurrentObservableCollection<Domain>();
            // The null-coalescing keeps _metaService non-null, so the whitespace check in OnShow
            // and the later new Uri always get a string.
            _metaService = Registry.TryReadRegistryKey("MetaService") ?? String.Empty;
        }

        public override void OnShow()
        {
            if (!string.IsNullOrWhiteSpace(_metaService))
            {
                // Setting the busy flag first makes EnableInputFields false, so the fields stay
                // disabled until the list is loaded or the read has failed.
                Task.Factory.StartNew(delegate
                {
                    IsReadingFromMetaService = true;
                    CloseAllNotifications();

                    try
                    {
                        // The catch below does not rethrow, so the flag is reset at the end on
                        // both paths. Only an exception thrown outside this try reaches
                        // OnTaskException through the OnlyOnFaulted continuation.
                        UpdateDomainList();
                    }
                    catch (Exception e)
                    {
                        EventLog.WriteError(e, "{0}", e.Message);
                        AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToReadDomainsFromMetaService"), false);
                    }

                    IsReadingFromMetaService = false;
                }).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                // No domains are read in this branch, so DomainList stays empty and
                // EnableInputFields stays false.
                AddNotification(NotificationType.Error, ResourceHandler.GetString("NoMetaServiceSpecified"), false);
            }
        }

        public ICommand ValidateCredentialsAndChangePageCommand
        {
            get
            {
                // The command parameter must be non-null, because ToString is called on it. Its
                // text is the name of the page to change to after a successful login.
                return (base.CreateCommand(delegate(object p)
				{
					this.ThreadedValidateCredentialsAndChangeViewModel(p.ToString());
				}, null));
            }
        }

        private void ThreadedValidateCredentialsAndChangeViewModel(string viewModelName)
        {
            // Login runs off the UI thread. Any exception escaping
            // ValidateCredentialsAndChangeViewModel goes to OnTaskException.
            Task.Factory.StartNew(delegate
            {
                ValidateCredentialsAndChangeViewModel(viewModelName);
            }).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Error messages are collected in a list rather than shown inside the catch blocks. The
        /// page change or the notifications then happen only after the MinimumWorkerTime block has
        /// been left.
        /// </summary>
        private void ValidateCredentialsAndChangeViewModel(string viewModelName)
        {
            CloseAllNotifications();
            IsValidatingCredentials = true;

            var notifications = new List<string>();

            using (new MinimumWorkerTime(TimeSpan.TicksPerSecond))
            {
                try
                {
                    // Logs in through the selected domain's IP service with the fixed role name.
                    // LoginException and ActivateRoleException get their own messages, and any
                    // other exception is logged. SelectedDomain is not checked for null here; only
                    // IsValid, through the login button, guards it.
                    ApplicationViewModel.ExecutionContext = LoginHelper.LoginIpService(SelectedDomain.IpServiceUri,
                                                                          SelectedDomain.MetaDomain,
                                                                          SelectedDomain.TssDomain,
                                                                          Login, Password, "TSS.Systemadministratör");

                    // These assignments fill the shared ApplicationViewModel that later pages
                    // read. If a step throws partway, the assignments before it stay in place.
                    ApplicationViewModel.SecurityServer = SelectedDomain.SecurityServer;
                    ApplicationViewModel.NameServer = SelectedDomain.NameServer;
                    ApplicationViewModel.Login = Login;
                    // The user id comes from the "UserId" property of the returned execution
                    // context, not from the typed login.
                    ApplicationViewModel.TssUser = ApplicationViewModel.ExecutionContext.Properties["UserId"];
                    ApplicationViewModel.TssPassword = Password;
                    ApplicationViewModel.TssRole = "TSS.Systemadministratör";
                    ApplicationViewModel.TssDomainId = SelectedDomain.TssDomain;

                    // A malformed meta service address makes new Uri throw, which ends in the
                    // generic catch as an unknown login error.
                    ApplicationViewModel.MetaServiceUri = new Uri(_metaService);
                    ApplicationViewModel.MetaDomainId = SelectedDomain.MetaDomain;
                    ApplicationViewModel.CustomerId = SelectedDomain.CustomerName;
                    ApplicationViewModel.CountryCode = SelectedDomain.CountryCode;

                    ApplicationViewModel.InstallationParameters = new InstallationParametersMeta();
                    ApplicationViewModel.InstallationDirectories = new InstallationDirectories(Registry.ReadRegistryKey("TargetDir"));
                    ApplicationViewModel.InstallationInformation = PreviousInstallationHelper.GetPreviousInstallationInformation(Registry);

                    // Also copied to the static ConfigurationManager, so code outside this view
                    // model sees the same address.
                    PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.MetaServiceUri = ApplicationViewModel.MetaServiceUri;
                    ApplicationViewModel.ServerRole = InstallationParametersUtil.GetServerRole(ApplicationViewModel.InstallationParameters);
                    ApplicationViewModel.WindowTitle = ResourceHandler.GetString("LifecareControlCenter") + " - " + SelectedDomain.DisplayName;
                }
                catch (LoginException)
                {
                    notifications.Add(ResourceHandler.GetString("FailedToLoginUsingChoosenCredentials"));
                }
                catch (ActivateRoleException)
                {
                    notifications.Add(ResourceHandler.GetString("UserDoesntHaveRequiredRole"));
                }
                catch (Exception e)
                {
                    EventLog.WriteError(e, "{0}", e.Message);
                    notifications.Add(ResourceHandler.GetString("UnknownErrorWhenTryingToLogin"));
                }
            }

            // The page changes only if no step failed. Otherwise each collected message becomes an
            // error notification and the user stays on this page.
            if (notifications.Count == 0)
            {
                ChangeViewModel(viewModelName, null);
            }
            else
            {
                foreach (var item in notifications)
                {
                    AddNotification(NotificationType.Error, item, false);
                }
            }

            // Reached on both paths, which enables the input fields again.
            IsValidatingCredentials = false;
        }

        /// <summary>
        /// Rebuilds the list from scratch. A placeholder entry comes first, followed only by the
        /// domains whose LifecareInstaller.Configuration.General.MetaDomain setting is non-empty.
        /// </summary>
        private void UpdateDomainList()
        {
            var configurationManagerHelper = new ConfigurationManagerHelper(_metaService);
            _domainList.Clear();

            // The placeholder has null MetaDomain and TssDomain, so selecting it fails the
            // SelectedDomain check and keeps the login button disabled.
            _domainList.Add(new Domain()
            {
                DisplayName = ResourceHandler.GetString("NoDomainSelected"),
                MetaDomain = null,
                TssDomain = null
            });

            foreach (var domain in configurationManagerHelper.Domains)
            {
                if (!string.IsNullOrEmpty(configurationManagerHelper.ReadString((domain.MetaDomain), "LifecareInstaller.Configuration.General.MetaDomain", false)))
                {
                    _domainList.Add(domain);
                }
            }

            // A domain is picked automatically only when the helper reports exactly one domain and
            // that domain passed the filter. With one domain kept, the count is 2 and index 1 is
            // chosen. With one domain filtered out, the count is 1 and the placeholder at index 0
            // stays selected.
            SelectedDomain = configurationManagerHelper.Domains.Count() == 1 && _domainList.Count > 1 ? _domainList[1] : _domainList[0];
        }

        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                if (value != _login)
                {
                    _login = value;
                    RaisePropertyChanged("Login");
                }
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (value != _password)
                {
                    _password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        public Domain SelectedDomain
        {
            get
            {
                return _selectedDomain;
            }
            set
            {
                // Compares references, so assigning a different Domain instance with equal
                // contents still raises the change.
                if (!ReferenceEquals(_selectedDomain, value))
                {
                    _selectedDomain = value;
                    RaisePropertyChanged("SelectedDomain");
                }
            }
        }

        public ObservableCollection<Domain> DomainList
        {
            get
            {
                // Returns the backing collection itself, so the view sees the changes
                // UpdateDomainList makes.
                return _domainList;
            }
        }

        public bool IsReadingFromMetaService
        {
            get
            {
                return _isReadingFromMetaService;
            }
            set
            {
                if (_isReadingFromMetaService != value)
                {
                    _isReadingFromMetaService = value;
                    // Each busy flag sets the cursor on its own: the wait cursor while true, and a
                    // null Cursor when false.
                    SetCursorType(value ? Cursors.Wait : default(Cursor));
                    RaisePropertyChanged("IsReadingFromMetaService");
                }
            }
        }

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
                    SetCursorType(value ? Cursors.Wait : default(Cursor));
                    RaisePropertyChanged("IsValidatingCredentials");
                }
            }
        }

        [DependsOnProperty("EnableInputFields", "IsValid")]
        public bool EnableLoginButton
        {
            get
            {
                // True only when input is allowed and Login, Password and SelectedDomain all pass
                // validation.
                return EnableInputFields && IsValid;
            }
        }

        [DependsOnProperty("IsReadingFromMetaService", "IsValidatingCredentials", "DomainList")]
        public bool EnableInputFields
        {
            get
            {
                // Any() also counts the placeholder. If the read fails after the placeholder has
                // been added, the fields can be enabled while IsValid still blocks login.
                return !IsReadingFromMetaService && !IsValidatingCredentials && DomainList.Any();
            }
        }

        [DependsOnProperty("Login", "Password", "SelectedDomain")]
        public bool IsValid
        {
            get
            {
                return IsValidProperty("Login") && IsValidProperty("Password") && IsValidProperty("SelectedDomain");
            }
        }

        /// <summary>
        /// Returns null for a valid value. Login and Password only need to be non-empty, so
        /// whitespace passes. Both domain ids must contain non-whitespace text, which rejects the
        /// placeholder.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "Login":
                        return string.IsNullOrEmpty(Login) ? "Required field" : null;
                    case "Password":
                        return string.IsNullOrEmpty(Password) ? "Required field" : null;
                    case "SelectedDomain":
                        return SelectedDomain == null || string.IsNullOrWhiteSpace(SelectedDomain.MetaDomain) || string.IsNullOrWhiteSpace(SelectedDomain.TssDomain) ? "Required field" : null;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The object-level error is always null, so only errors for single properties are
        /// reported.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Casts this to the interface so the explicitly implemented indexer can be called from
        /// inside the class.
        /// </summary>
        private IDataErrorInfo ErrorInfo
        {
            get
            {
                return this;
            }
        }

        private bool IsValidProperty(string propertyName)
        {
            return ErrorInfo[propertyName] == null;
        }
    }
}
