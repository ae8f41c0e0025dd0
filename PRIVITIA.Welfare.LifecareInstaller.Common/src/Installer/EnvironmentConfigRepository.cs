/*
 * Implements the environment lookups the installer needs: directories, server roles, named
 * configuration variables, certificates, credentials and database ownership. All of these are read
 * from the installation parameters, license handler and admin credentials passed to the
 * constructor. GetVariable is the main lookup. A fixed set of names resolves from the parameters
 * whether or not a domain is set, while customer-specific names resolve only after the caller sets
 * Domain. Movable IIS application registration, override roles and installed/diagnosed flags all
 * go through one MovableIisApplicationsHelper. That helper is created lazily over the system
 * domain's configuration reader and writer, and FileCache is likewise created once on first
 * access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.Web;
using WE.Deploy;
using WE.Deploy.Actions;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public class EnvironmentConfigRepository : IEnvironmentConfigRepository
    {
        private readonly IConfigurationManager ConfigurationManager;
        private IInstallationParameters InstallationParameters { get; }
        readonly ILicenseHandler LicenseHandler;
        readonly InstallationDirectories InstallationDirectories;
        private readonly AdminCredentials AdminCredentials;

        /// <summary>
        /// Built on the first call to GetMovableIisApplicationsHelper and reused afterward, so
        /// every registration and flag method works against the same helper instance.
        /// </summary>
        private MovableIisApplicationsHelper _movableIisApplicationsHelper;
        private FileCache _fileCache;
        private readonly WE.Deploy.Actions.IIisManager _iisManager;

        /// <summary>
        /// MetaDomain and CustomerName are recomputed from the current Domain on every read;
        /// CustomerName resolves the license each time, so each read repeats the license lookup.
        /// </summary>
        private string MetaDomain => InstallationParametersUtil.GetMetaDomain(InstallationParameters, Domain);
        private string CustomerName => GetLicenseForDomain(Domain).CustomerName;
        /// <summary>
        /// Yields one meta domain per configured domain name, in the same order, and is evaluated
        /// again each time it is enumerated.
        /// </summary>
        public IEnumerable<string> MetaDomains => InstallationParameters.DomainNames.Select(domain => InstallationParametersUtil.GetMetaDomain(InstallationParameters, domain));

        public Uri LicensePackageUri => LicenseHandler.LicensePackageUri;
        public LicenseAction LicenseAction => LicenseHandler.LicenseAction;

        public EnvironmentConfigRepository(IConfigurationManager configurationManager, IInstallationParameters installationParameters, InstallationDirectories installationDirectories, ILicenseHandler licenseHandler, AdminCredentials adminCredentials, WE.Deploy.Actions.IIisManager iisManager = null)
        {
            ConfigurationManager = configurationManager;
            InstallationParameters = installationParameters;
            InstallationDirectories = installationDirectories;
            LicenseHandler = licenseHandler;
            // A null credentials argument is replaced by a new AdminCredentials instance, so this
            // field itself is never null.
            AdminCredentials = adminCredentials ?? new AdminCredentials();
            // Without an injected IIS manager, a real IisManager is built here with a NullSysLog
            // as its log.
            _iisManager = iisManager ?? new WE.Deploy.Actions.IisManager(new NullSysLog());
        }

        public bool HaveRole(string role)
        {
            // The server role is read from the installation parameters on every call; the role
            // test itself is done by ServerRoleUtils.
            return ServerRoleUtils.HasDeploymentRole(InstallationParametersUtil.GetServerRole(InstallationParameters), role);
        }

        public IEnumerable<string> Roles => ServerRoleUtils.GetDeploymentRoles(InstallationParametersUtil.GetServerRole(InstallationParameters));

        /// <summary>
        /// A subset of Roles filtered by IisAppMovableRolesUtil; this is the default role set used
        /// by the single-argument RegisterOverrideRoles.
        /// </summary>
        public IEnumerable<string> MovableRoles => IisAppMovableRolesUtil.FilterMovableRoles(Roles);

        public bool LoadBalancerWithSslTermination => InstallationParametersUtil.GetLoadBalancerType(InstallationParameters) == LoadBalancerType.SslTermination;
        /// <summary>
        /// Created on first access, rooted at the installation target directory, and cached for the
        /// lifetime of this repository.
        /// </summary>
        public IFileCache FileCache => _fileCache ?? (_fileCache = new FileCache(InstallationDirectories.TargetDirectory));

        public string InstallationPath => InstallationDirectories.TargetDirectory;
        public string IisSitesPath => InstallationDirectories.IisSitesDirectory;
        public string ExtraBinPath => InstallationDirectories.ExtraBinDirectory;
        public string BatchPath => InstallationDirectories.BatchesDirectory;
        public string WindowsServicePath => InstallationDirectories.WindowsServicesDirectory;
        public string ApplicationPath => InstallationDirectories.ApplicationsDirectory;
        public string TempPath => InstallationDirectories.TempDirectory;

        /// <summary>
        /// Must hold a non-whitespace value before GetVariable can return META_DOMAIN,
        /// CUSTOMER_NAME or the MyMessages customer variables; otherwise those names yield an empty
        /// string.
        /// </summary>
        public string Domain { get; set; }
        public string Category { get; set; }
        public bool IncludeMetaScriptOnlyVariables { get; set; } // not used in the LifecareInstaller

        public bool HaveExcludeRole(string role)
        {
            return HaveRole(role);
        }

        public bool HaveCountry(string country)
        {
            // Decides by the license of the first configured domain only, comparing its Land to
            // the argument while ignoring case; with no domains, FirstOrDefault passes null to the
            // license lookup.
            return GetLicenseForDomain(InstallationParameters.DomainNames.FirstOrDefault()).Land.Equals(country, StringComparison.InvariantCultureIgnoreCase);
        }

        public bool HaveDeployFeature(DeployFeature feature)
        {
            // Always false, so no deploy feature is ever reported as enabled.
            return false;
        }

        public void RegisterOverrideRoles(string packageName)
        {
            // Registers this server's movable roles as the override roles for the package.
            RegisterOverrideRoles(packageName, MovableRoles);
        }

        public void RegisterOverrideRoles(string packageName, IEnumerable<string> roles)
        {
            GetMovableIisApplicationsHelper().RegisterOverrideRoles(packageName, roles);
        }

        public void RemoveOverrideRoles(string packageName)
        {
            GetMovableIisApplicationsHelper().RemoveOverrideRoles(packageName);
        }

        public void RemoveOverrideRoles(string packageName, IEnumerable<string> roles)
        {
            GetMovableIisApplicationsHelper().RemoveOverrideRoles(packageName, roles);
        }

        public void RegisterIisApplication(string packageName, string sourceFileName, bool movable)
        {
            GetMovableIisApplicationsHelper().RegisterIisApplication(packageName, sourceFileName, movable);
        }

        public IEnumerable<string> GetOverrideRoles(string packageName)
        {
            return GetMovableIisApplicationsHelper().GetOverrideRoles(packageName);
        }

        public void SetInstalled(string packageName, bool installed)
        {
            GetMovableIisApplicationsHelper().SetInstalled(packageName, installed);
        }

        public void SetDiagnosed(string packageName, bool diagnosed)
        {
            GetMovableIisApplicationsHelper().SetDiagnosed(packageName, diagnosed);
        }

        public bool IsInstalled(string packageName)
        {
            return GetMovableIisApplicationsHelper().IsInstalled(packageName);
        }

        public bool IsDiagnosed(string packageName)
        {
            return GetMovableIisApplicationsHelper().IsDiagnosed(packageName);
        }

        public void RemoveInstalledDiagnosedFlags(string packageName)
        {
            GetMovableIisApplicationsHelper().RemoveInstalledDiagnosedFlags(packageName);
        }

        public bool HaveVariable(string variable)
        {
            // A variable counts as present only if its resolved value is non-empty. Both unknown
            // names and known names whose value is empty report false, e.g. CSS_SERVER when no
            // TssServer parameter exists.
            return !string.IsNullOrEmpty(GetVariable(variable));
        }

        public string GetVariable(string name)
        {
            // Names in this first switch resolve whether or not Domain is set; aliases that share
            // a case also share one value.
            switch (name)
            {
                case "TARGET_DIR":
                    // The directory separator is appended, so a target path such as C:\Target
                    // yields C:\Target\ on Windows.
                    return InstallationPath + Path.DirectorySeparatorChar;

                case "IIS_SITES_PATH":
                    return IisSitesPath;
                    
                case "WCS_METASERVICE_URI":
                case "METASERVICE_URI":
                case "MetaServiceUri":
                    return InstallationParametersUtil.MetaServiceUri(InstallationParameters);

                case "UseRestMeta":
                    return InstallationParameters.GetValue("UseRestMeta", "false");
                case "UseRestMeta2":
                    return InstallationParameters.GetValue("UseRestMeta2", "false");

                case "CSS_SERVER":
                case "TSS_SERVER":
                case "CCS_SERVER":
                case "CiceronNameServer":
                    // Four alias names all read the TssServer parameter and default to an empty
                    // string.
                    return InstallationParameters.GetValue("TssServer", "");

                case "TSS_ADMIN":
                    return AdminCredentials.TssCredentials.User;

                case "TSS_ADMIN_PASSWORD":
                    return AdminCredentials.TssCredentials.Password;

                case "MYMESSAGES_CUSTOMER_DATABASE_REDIRECT_RULE": return "Never";

                // Read through GetWithDomainAndGlobalFallback for the "*" domain under the
                // Velletec subsystem; METASERVICE_DATABASE_DATASOURCE resolves the same key, so
                // the two always match.
                case "MYMESSAGES_CUSTOMER_DATABASE_DATASOURCE": return InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, "*", SubSystem.Velletec, "DatabaseConnect");

                case "MYMESSAGES_CUSTOMER_DATABASE_SCHEMA": return "MyMessages_Schema";

                case "TRUSTED_NETWORKS":
                    // Falls back to loopback-only defaults when the TrustedNetworks parameter is
                    // absent.
                    return InstallationParameters.GetValue("TrustedNetworks", "127.0.0.1,::1");

                case "ProductionMode":
                case "PRODUCTION_MODE":
                    // Production mode defaults to true unless the ProductionMode parameter says
                    // otherwise.
                    return InstallationParameters.GetValue("ProductionMode", "true");

                case "INMOVIT_USE_LOCAL_CONFIG_FILES":
                    return "false";

                case "EDU_PROVIDES_SERVICE_FOR":
                    return "Primary";

                case "WeServicesBase":
                    return InstallationParameters.GetPublicAddress("WeServicesBase");
                case "WeEducationServicesBase":
                    return InstallationParameters.GetPublicAddress("WeEducationServicesBase");
                case "WeFamilyCareServicesBase":
                    return InstallationParameters.GetPublicAddress("WeFamilyCareServicesBase");
                case "WeElderlyCareServicesBase":
                    return InstallationParameters.GetPublicAddress("WeElderlyCareServicesBase");

                case "SetDirectoryPermissionsForAppPool":
                    return "true";

                case "METASERVICE_DATABASE_PROVIDER":
                    // The configured DatabaseType, which defaults to SqlServer, maps to SqlServer
                    // only on a case-insensitive match; any other value yields Oracle. For
                    // example, sqlserver gives SqlServer and an unrecognised name gives Oracle.
                    return InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, "*", SubSystem.Velletec, "DatabaseType", "SqlServer").Equals("SqlServer", StringComparison.CurrentCultureIgnoreCase) ? "SqlServer" : "Oracle";

                case "METASERVICE_DATABASE_DATASOURCE": return InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, "*", SubSystem.Velletec, "DatabaseConnect");

                case "METASERVICE_DATABASE_USERNAME": return InstallationParameters.GetDomainValue("*", SubSystem.Velletec, "MetaDatabaseUser", "HCWMETA1");

                case "METASERVICE_DATABASE_PASSWORD":
                    // The stored password is fetched for the "*" domain, then Encrypt rewrites it
                    // in place through the ref argument; a false result throws ActionException
                    // rather than returning the unconverted value.
                    var databasePassword = InstallationParametersUtil.GetDomainPassword(InstallationParameters, "*", SubSystem.Velletec, "MetaDatabasePassword");

                    var databasePasswordObfuscator = new DatabasePasswordObfuscator();
                    if (!databasePasswordObfuscator.Encrypt(ref databasePassword, true))
                        throw new ActionException("Exception in EnvironmentConfigRepository: Malformed MetaDatabaseUserPassword");

                    return databasePassword;

                case "METASERVICE_DATABASE_NAME": return InstallationParameters.GetDomainValue("*", SubSystem.Velletec, "MetaDatabase", "HCWMETA1");

            }

            // The second switch needs Domain because CustomerName and MetaDomain derive from it;
            // names matching neither switch fall through to string.Empty.
            if (!string.IsNullOrWhiteSpace(Domain))
            {
                switch (name)
                {
                    case "META_DOMAIN": return MetaDomain;
                    case "CUSTOMER_NAME": return CustomerName;
                    case "MYMESSAGES_CUSTOMER_DATABASE_INITIALCATALOG": return InstallationParameters.GetCustomerValue(CustomerName, "MyMessagesDatabase");
                    case "MYMESSAGES_CUSTOMER_DATABASE_NAME": return InstallationParameters.GetCustomerValue(CustomerName, "MyMessagesDatabase");
                    case "MYMESSAGES_CUSTOMER_DATABASE_USERNAME": return InstallationParameters.GetCustomerValue(CustomerName, "MyMessagesDatabaseUser");
                    // Customer passwords pass through EnsureEncrypted, so a value already in
                    // encrypted form is returned unchanged and a plain value is encrypted before
                    // it is handed out.
                    case "MYMESSAGES_CUSTOMER_DATABASE_PASSWORD": return EnsureEncrypted(InstallationParametersUtil.GetCustomerPassword(InstallationParameters, CustomerName, "MyMessagesDatabasePassword"));
                    case "MYMESSAGES_CUSTOMER_DATABASE_TABLE_OWNER": return InstallationParameters.GetCustomerValue(CustomerName, "MyMessagesTableOwner");
                    case "MYMESSAGES_CUSTOMER_DATABASE_TABLE_OWNER_PASSWORD": return EnsureEncrypted(InstallationParametersUtil.GetCustomerPassword(InstallationParameters, CustomerName, "MyMessagesTableOwnerPassword"));
                }
            }
            return string.Empty;
        }

        public void GetDeployCredentials(out string user, out string password)
        {
            // Always throws NotSupportedException, as does GetApplicationPoolCredentials, so
            // callers of this repository cannot obtain deploy or application pool credentials.
            throw new NotSupportedException();
        }

        public void GetApplicationPoolCredentials(string name, out string user, out string password)
        {
            throw new NotSupportedException();
        }

        public void GetWindowsServiceCredentials(string name, out string serviceUser, out string servicePassword)
        {
            // Every Windows service gets the same account, read from the WindowsServiceUser and
            // WindowsServicePassword parameters.
            serviceUser = InstallationParameters.GetValue("WindowsServiceUser");
            servicePassword = InstallationParametersUtil.GetPassword(InstallationParameters, "WindowsServicePassword");
        }

        public string GetSiteCertificateThumbprint(string siteName, string bindingInformation)
        {
            // A thumbprint IIS already holds for the site takes precedence; this server's host
            // parameters are consulted only when IIS returns none.
            var thumbprint = _iisManager.GetThumbprint(siteName);
            if (!string.IsNullOrEmpty(thumbprint))
                return thumbprint;

            // Default Web Site, compared ignoring case, reads
            // CertificateThumbprintForDefaultWebSite; every other site name reads
            // CertificateThumbprintForServices.
            return siteName.Equals("Default Web Site", StringComparison.InvariantCultureIgnoreCase)
                ? InstallationParameters.GetHostValue(InstallationParametersUtil.GetThisServer(InstallationParameters), "CertificateThumbprintForDefaultWebSite")
                : InstallationParameters.GetHostValue(InstallationParametersUtil.GetThisServer(InstallationParameters), "CertificateThumbprintForServices");
        }

        public string GetPortCertificateThumbprint(int port)
        {
            // Uses the services thumbprint from IIS, falling back to this server's
            // CertificateThumbprintForServices parameter when IIS reports an empty value.
            var thumbprint = _iisManager.GetThumbprintForServices();
            return string.IsNullOrEmpty(thumbprint)
                ? InstallationParameters.GetHostValue(InstallationParametersUtil.GetThisServer(InstallationParameters), "CertificateThumbprintForServices")
                : thumbprint;
        }

        public IisSiteType GetSiteType(string siteName)
        {
            // A site is Https exactly when the IIS-then-parameters lookup finds a thumbprint for
            // it, and Http otherwise.
            return string.IsNullOrEmpty(GetSiteCertificateThumbprint(siteName, null)) ? IisSiteType.Http : IisSiteType.Https;
        }

        public DatabaseSourceAndAdminCredentials GetAdminCredentials(bool tssAdminCredentials, string metaDomainId = null)
        {
            // Only servers holding the CoreServer or ApplicationServer role get credentials; all
            // others receive null, so callers must handle a null result.
            if (InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.CoreServer) || InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.ApplicationServer))
            {
                var credentials = new DatabaseSourceAndAdminCredentials();
                if (tssAdminCredentials)
                {
                    credentials.AdminUsername = AdminCredentials.TssCredentials.User;
                    credentials.AdminPassword = AdminCredentials.TssCredentials.Password;
                }

                // Database credentials are keyed by meta domain id, defaulting to the system
                // domain. When no entry exists, the SQL fields stay at their defaults and the
                // object is still returned.
                var domainId = metaDomainId != null ? metaDomainId : ConfigurationManager.SystemDomain.DomainId;
                if (AdminCredentials.DatabaseCredentials.TryGetValue(domainId, out DatabaseCredentials credentialsForDomain))
                {
                    credentials.SqlSource = credentialsForDomain.Source;
                    credentials.SqlUsername = credentialsForDomain.User;
                    credentials.SqlPassword = credentialsForDomain.Password;
                }
                return credentials;
            }

            return null;
        }

        public bool IsOwnerOfDatabase(string metaDomain, string databaseIdentifier)
        {
            // Only KI0, KIF and EKO can be shared; any other identifier counts as owned without a
            // lookup.
            if (databaseIdentifier != "KI0" && databaseIdentifier != "KIF" && databaseIdentifier != "EKO")
                return true;

            // Takes the first configured domain whose meta domain equals the argument by ordinal,
            // case-sensitive comparison. That domain owns the database when its
            // ShareDatabaseWithDomain value for the mapped subsystem is empty.
            var domain = InstallationParameters.DomainNames
                .FirstOrDefault(d => InstallationParametersUtil.GetMetaDomain(InstallationParameters, d).Equals(metaDomain));
            var shareDatabaseWithDomain = InstallationParameters.GetDomainValue(domain, MapDbIdentifierToSubSystem(databaseIdentifier), "ShareDatabaseWithDomain");
            return string.IsNullOrEmpty(shareDatabaseWithDomain);
        }

        public string GetDatabaseOwnerDomain(string metaDomain, string databaseIdentifier)
        {
            var domain = InstallationParameters.DomainNames
                .FirstOrDefault(d => InstallationParametersUtil.GetMetaDomain(InstallationParameters, d).Equals(metaDomain));
            var shareDatabaseWithDomain = InstallationParameters.GetDomainValue(domain, MapDbIdentifierToSubSystem(databaseIdentifier), "ShareDatabaseWithDomain");
            // Returns the meta domain of the domain named in ShareDatabaseWithDomain. There is no
            // early return here, so an identifier other than KI0, KIF or EKO throws
            // ArgumentException from the mapping.
            return InstallationParametersUtil.GetMetaDomain(InstallationParameters, shareDatabaseWithDomain);
        }

        private static SubSystem MapDbIdentifierToSubSystem(string databaseIdentifier)
        {
            // Maps each of the three shareable identifiers to its subsystem: KI0 to KIR, KIF to
            // KAR and EKO to FTB.
            switch (databaseIdentifier)
            {
                case "KI0":
                    return SubSystem.KIR;
                case "KIF":
                    return SubSystem.KAR;
                case "EKO":
                    return SubSystem.FTB;
                default:
                    throw new ArgumentException($"Database identifier {databaseIdentifier} not supported!");
            }
        }

        private static string EnsureEncrypted(string str)
        {
            // A string that Decrypt accepts is treated as already encrypted and returned as is.
            // Otherwise a fresh TitanCryptString encrypts it and its string form is returned, so a
            // value is not encrypted twice.
            if (new TitanCryptString().Decrypt(str)) return str;
            var obfuscator = new TitanCryptString();
            obfuscator.Encrypt(str);
            return obfuscator.ToString();
        }

        private License GetLicenseForDomain(string domain)
        {
            // Works in two steps: the installation parameters name the license for the domain, and
            // the license handler turns that into the License object that supplies CustomerName
            // and Land.
            var license = InstallationParametersUtil.GetLicense(InstallationParameters, domain);
            return LicenseHandler.GetLicense(license);
        }

        private MovableIisApplicationsHelper GetMovableIisApplicationsHelper()
        {
            if (_movableIisApplicationsHelper == null)
            {
                // Both the reader and the writer target the system domain, so registrations and
                // flags land in system-wide configuration rather than in a customer domain.
                var systemDomainConfigurationReader = ConfigurationManager.GetReader(ConfigurationManager.SystemDomain.DomainId);
                var systemDomainConfigurationWriter = ConfigurationManager.GetWriter(ConfigurationManager.SystemDomain.DomainId);

                _movableIisApplicationsHelper = new MovableIisApplicationsHelper(systemDomainConfigurationReader, systemDomainConfigurationWriter);
            }

            return _movableIisApplicationsHelper;
        }
    }
}
