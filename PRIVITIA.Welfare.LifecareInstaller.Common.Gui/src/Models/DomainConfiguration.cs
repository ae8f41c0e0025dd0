/*
 * A domain of the installation as the Control Center creates or lists it: its name and meta domain,
 * licence, database server and subsystems. FillFromInstallationParameters reads a configured domain;
 * FillInstallationParametersForDomain writes a new one into the installation parameters.
 */
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.ValidationRules;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models
{
    /// <summary>
    /// Validation sits in HasError, which both the indexer and IsValid use, so the error shown and
    /// the validity never disagree; the indexer only picks the text for an error that HasError
    /// finds.
    /// </summary>
    public class DomainConfiguration : ObservableErrorObject
    {
        // A domain name is made of letters and digits, at most this long (as a name made from the licence's customer name).
        private const int MaxNameLength = 10;
        /// <summary>
        /// Key under which a subsystem's value names the domain whose database it shares; it is
        /// read for KIR and FTB and written per subsystem by AddSubSystem.
        /// </summary>
        private const string ShareDatabaseWithDomainKey = "ShareDatabaseWithDomain";

        private readonly IResourceHandler _resourceHandler;
        private DomainState _domainState;
        private string _name = string.Empty;
        private string _metaDomainName;
        private string _customerName;
        private string _shortName;
        private string _licenseKey;
        private License _license;
        private string _serverInstance;
        /// <summary>
        /// The two share fields start empty and their setters turn null into empty, so the getters
        /// never return null.
        /// </summary>
        private string _sharePopulationDatabaseWithDomain = string.Empty;
        private string _shareInvoiceAndRemittanceDatabaseWithDomain = string.Empty;

        public DomainConfiguration(IResourceHandler resourceHandler)
        {
            _resourceHandler = resourceHandler;
            // All five subsystems exist from construction and are never replaced; Fill changes
            // their flags in place.
            Population = new SubSystemConfiguration();
            FamilyCare = new SubSystemConfiguration();
            ElderlyCare = new SubSystemConfiguration();
            EcPlanning = new SubSystemConfiguration();
            InvoiceAndRemittance = new SubSystemConfiguration();
        }

        public SubSystemConfiguration Population { get; }
        public SubSystemConfiguration FamilyCare { get; }
        public SubSystemConfiguration ElderlyCare { get; }
        public SubSystemConfiguration EcPlanning { get; }
        public SubSystemConfiguration InvoiceAndRemittance { get; }

        public DomainState DomainState
        {
            get => _domainState;
            set { if (_domainState != value) { _domainState = value; RaisePropertyChanged(nameof(DomainState)); } }
        }

        public string Name
        {
            get => _name;
            // Null is stored as an empty string, so HasError and the indexer can read Name.Length
            // without a null check.
            set { if (_name != value) { _name = value ?? string.Empty; RaisePropertyChanged(nameof(Name)); } }
        }

        /// <summary>
        /// The meta domain of the domain; until one is given, the domain's own name.
        /// </summary>
        [DependsOnProperty(nameof(Name))]
        public string MetaDomainName
        {
            // E.g. with Name "Stad01" and no meta domain set, this returns "Stad01"; setting null
            // or empty makes it follow Name again.
            get => string.IsNullOrEmpty(_metaDomainName) ? Name : _metaDomainName;
            set { if (_metaDomainName != value) { _metaDomainName = value; RaisePropertyChanged(nameof(MetaDomainName)); } }
        }

        public string CustomerName
        {
            get => _customerName;
            set { if (_customerName != value) { _customerName = value; RaisePropertyChanged(nameof(CustomerName)); } }
        }

        public string ShortName
        {
            get => _shortName;
            set { if (_shortName != value) { _shortName = value; RaisePropertyChanged(nameof(ShortName)); } }
        }

        public string LicenseKey
        {
            get => _licenseKey;
            set { if (_licenseKey != value) { _licenseKey = value; RaisePropertyChanged(nameof(LicenseKey)); } }
        }

        public License License
        {
            get => _license;
            set { if (_license != value) { _license = value; RaisePropertyChanged(nameof(License)); } }
        }

        public string ServerInstance
        {
            get => _serverInstance;
            set { if (_serverInstance != value) { _serverInstance = value; RaisePropertyChanged(nameof(ServerInstance)); } }
        }

        /// <summary>
        /// The domain whose population database this domain uses; empty when it has its own.
        /// </summary>
        public string SharePopulationDatabaseWithDomain
        {
            get => _sharePopulationDatabaseWithDomain;
            set { if (_sharePopulationDatabaseWithDomain != value) { _sharePopulationDatabaseWithDomain = value ?? string.Empty; RaisePropertyChanged(nameof(SharePopulationDatabaseWithDomain)); } }
        }

        /// <summary>
        /// The domain whose invoice and remittance database this domain uses; empty when it has its own.
        /// </summary>
        public string ShareInvoiceAndRemittanceDatabaseWithDomain
        {
            get => _shareInvoiceAndRemittanceDatabaseWithDomain;
            set { if (_shareInvoiceAndRemittanceDatabaseWithDomain != value) { _shareInvoiceAndRemittanceDatabaseWithDomain = value ?? string.Empty; RaisePropertyChanged(nameof(ShareInvoiceAndRemittanceDatabaseWithDomain)); } }
        }

        /// <summary>
        /// A licence counts as valid once any non-blank key is entered; the key itself is not
        /// checked here.
        /// </summary>
        [DependsOnProperty(nameof(LicenseKey))]
        public bool IsValidLicense => !string.IsNullOrWhiteSpace(LicenseKey);

        /// <summary>
        /// DomainState is listed although the expression does not name it, because the
        /// MetaDomainName check depends on it: an Activated domain skips that check.
        /// </summary>
        [DependsOnProperty(nameof(Name), nameof(MetaDomainName), nameof(LicenseKey), nameof(ServerInstance), nameof(DomainState))]
        public bool IsValid => !HasError(nameof(Name)) && !HasError(nameof(MetaDomainName)) && !HasError(nameof(LicenseKey)) && !HasError(nameof(ServerInstance));

        public override string this[string propertyName]
        {
            get
            {
                // Asking HasError first means every text below is returned only for a property
                // that fails.
                if (!HasError(propertyName))
                {
                    return null;
                }
                switch (propertyName)
                {
                    case nameof(Name):
                        // An empty name gets the required text; any other failure, too long or a
                        // character outside ASCII letters and digits, gets the invalid-name text.
                        return _resourceHandler.GetString(Name.Length == 0 ? "RequiredField" : "InvalidDomainName");
                    case nameof(MetaDomainName):
                        // The rule's own English message is returned here, not a resource text.
                        return (string)new MetaDomainNameRule(DomainState, true).Validate(MetaDomainName, null).ErrorContent;
                    default:
                        // Only LicenseKey and ServerInstance reach here, since HasError is false
                        // for every other property; both fail only when blank.
                        return _resourceHandler.GetString("RequiredField");
                }
            }
        }

        private bool HasError(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(Name):
                    // E.g. "Stad01" passes; "Stad-01" fails on '-', "Kommunen123" fails at 11
                    // characters, and a letter such as 'å' fails since only the ASCII ranges are
                    // accepted.
                    return Name.Length == 0 || Name.Length > MaxNameLength || !Name.All(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'));
                case nameof(MetaDomainName):
                    // Built with required true, so an empty meta domain fails unless the domain is
                    // Activated; since MetaDomainName falls back to Name, it is empty only when
                    // Name is.
                    return !new MetaDomainNameRule(DomainState, true).Validate(MetaDomainName, null).IsValid;
                case nameof(LicenseKey):
                    return !IsValidLicense;
                case nameof(ServerInstance):
                    return string.IsNullOrWhiteSpace(ServerInstance);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reads a configured domain: its values, its enabled subsystems (as the core has them) and its shared databases.
        /// </summary>
        public void FillFromInstallationParameters(IInstallationParameters installationParameters, string domain, License license)
        {
            Name = domain;
            // If the stored meta domain is empty, the getter falls back to the name just set.
            MetaDomainName = installationParameters.GetMetaDomain(domain);
            LicenseKey = installationParameters.GetLicense(domain);
            License = license;
            CustomerName = license?.KundNamn;
            ShortName = license?.KortNamn;
            ServerInstance = installationParameters.GetWithGlobalFallback(domain, "DatabaseConnect", string.Empty);

            // Population counts as enabled when either KIR or KAR is; on writing back, both are
            // added again, each only if the licence holds it.
            Fill(Population, installationParameters.IsEnabledDomain(domain, SubSystem.KIR) || installationParameters.IsEnabledDomain(domain, SubSystem.KAR));
            Fill(FamilyCare, installationParameters.IsEnabledDomain(domain, SubSystem.IFO));
            Fill(ElderlyCare, installationParameters.IsEnabledDomain(domain, SubSystem.VOO));
            Fill(EcPlanning, installationParameters.IsEnabledDomain(domain, SubSystem.EcPlanning));
            Fill(InvoiceAndRemittance, installationParameters.IsEnabledDomain(domain, SubSystem.FTB));

            // The population share is read from KIR only, though it is written to both KIR and
            // KAR; a missing value reads as empty.
            SharePopulationDatabaseWithDomain = installationParameters.GetDomainValue(domain, SubSystem.KIR, ShareDatabaseWithDomainKey, string.Empty);
            ShareInvoiceAndRemittanceDatabaseWithDomain = installationParameters.GetDomainValue(domain, SubSystem.FTB, ShareDatabaseWithDomainKey, string.Empty);
        }

        /// <summary>
        /// Writes this domain into the installation parameters: the domain with its meta domain, licence and
        /// database server, each enabled subsystem that the licence holds, and the databases it shares.
        /// </summary>
        public void FillInstallationParametersForDomain(IInstallationParameters installationParameters)
        {
            // The domain is added before its values, which all use Name as their key.
            installationParameters.AddDomainName(Name, MetaDomainName);
            installationParameters.AddDomainValue(Name, "License", LicenseKey);
            // A blank server is not written at all, so no DatabaseConnect entry is made for it.
            if (!string.IsNullOrWhiteSpace(ServerInstance))
            {
                installationParameters.AddDomainValue(Name, "DatabaseConnect", ServerInstance);
            }

            // A null License adds every subsystem the user chose; with a licence, KIR, KAR and FTB
            // are added only if it holds them.
            if (Population.Enabled)
            {
                AddSubSystem(installationParameters, SubSystem.KIR, License == null || License.HasKir, SharePopulationDatabaseWithDomain);
                AddSubSystem(installationParameters, SubSystem.KAR, License == null || License.HasKar, SharePopulationDatabaseWithDomain);
            }
            if (FamilyCare.Enabled)
            {
                // These subsystems take no licence check and share no database, so null is passed
                // as the share.
                AddSubSystem(installationParameters, SubSystem.IFO, true, null);
            }
            if (ElderlyCare.Enabled)
            {
                AddSubSystem(installationParameters, SubSystem.VOO, true, null);
            }
            if (EcPlanning.Enabled)
            {
                AddSubSystem(installationParameters, SubSystem.EcPlanning, true, null);
            }
            // Invoice and remittance (when licensed) comes with family care, and may be chosen with elderly care alone.
            if (FamilyCare.Enabled || (ElderlyCare.Enabled && InvoiceAndRemittance.Enabled))
            {
                // E.g. family care on: FTB is added even if InvoiceAndRemittance is off; family
                // care off with elderly care and invoicing on: added too; elderly care alone: not
                // added.
                AddSubSystem(installationParameters, SubSystem.FTB, License == null || License.HasFtb, ShareInvoiceAndRemittanceDatabaseWithDomain);
            }
        }

        /// <summary>
        /// Adds one subsystem, enabled, to the domain and then its share key if one is given; with
        /// add false nothing is written, not even the share.
        /// </summary>
        private void AddSubSystem(IInstallationParameters installationParameters, SubSystem subSystem, bool add, string shareDatabaseWithDomain)
        {
            if (!add)
            {
                return;
            }
            installationParameters.AddSubSystem(Name, subSystem, true);
            // Only a non-empty share is written, so a domain with its own database leaves no
            // ShareDatabaseWithDomain entry.
            if (!string.IsNullOrEmpty(shareDatabaseWithDomain))
            {
                installationParameters.AddDomainValue(Name, subSystem, ShareDatabaseWithDomainKey, shareDatabaseWithDomain);
            }
        }

        /// <summary>
        /// Sets the chosen flag and the core flag to the same value, so a domain read from the
        /// parameters starts with its choice equal to the core's.
        /// </summary>
        private static void Fill(SubSystemConfiguration subSystem, bool enabled)
        {
            subSystem.Enabled = enabled;
            subSystem.EnabledFromCore = enabled;
        }
    }
}
