/*
 * Sets up the installer for one subsystem by registering actions into several handlers: install,
 * post-install, uninstall, activate-features and post-activate. Each registration can be limited
 * by server role, installation type and importance. The constructor picks country-specific server
 * and client zip part names and hands them to the base class before any actions are added. It also
 * builds one system ini file per enabled domain and works out country-specific database and script
 * package paths. Dependency checks combine a domain-name validator with the install handler's own
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using Path = System.IO.Path;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    /// <summary>
    /// Acts both as a BaseSystemInstaller, which supplies the handlers, parts, definition file URIs
    /// and TSB filter plumbing, and as an ISystemInstaller, which supplies Name and
    /// VerifyDependencies.
    /// </summary>
    public class IfoInstaller : BaseSystemInstaller, ISystemInstaller
    {
        public string Name => "Family Care";
        
        /// <summary>
        /// GetZipPart is static because it runs inside the base constructor call, before this
        /// instance exists; the base therefore receives already-adjusted part names.
        /// </summary>
        public IfoInstaller(InstallContext installContext) : base(installContext, false, GetZipPart(installContext, "IFOServer"),
            GetZipPart(installContext, "IFOClient"))
        {
            Log.TraceMsg(LogEventType.Start, "Initializing {0} {1}", nameof(IfoInstaller), installContext.Package);
            
            // The stop and start TsbAction instances share StoppedBrokers and TsbFilter. For
            // upgrades they bracket the server extraction and Xtension app steps, so keep those
            // registrations between them when reordering.
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Stop, TsbFilter), InstallationType.Upgrade);
            InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, ServerDefinitionFileUri), ServerRoleUtils.AllServerRoles, InstallationType.All);
            InstallActionHandler.Add(new XtensionAppAction(installContext, ServerDefinitionFileUri), InstallationType.Upgrade);
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Start, TsbFilter), InstallationType.Upgrade);
            // Client files are extracted only for the Server role and the Client installation
            // type; the TcuAction in post-install uses the same ClientPart and client definition
            // file.
            InstallActionHandler.Add(new FileExtractAction(installContext, ClientPart), ServerRole.Server, InstallationType.Client);
            InstallActionHandler.Add(new SetMetaServiceUriAction(installContext));
            InstallActionHandler.Add(new CopyScriptsAction(installContext), ServerRole.Server, InstallationType.SQL);
            InstallActionHandler.Add(new PublicAddressAction(installContext, SubSystem.Ifo), InstallationType.Script);
            InstallActionHandler.Add(new ScriptAction(installContext, SubSystem.Ifo), ServerRole.Server, InstallationType.Script);
            InstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri), InstallationType.Upgrade);
            InstallActionHandler.Add(new TitanConfigFilesAction(installContext), InstallationType.New);
            InstallActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri), ServerRole.Server, InstallationType.Database, ActionImportance.Important);
            // GetSystemIniFiles runs here, during construction, so the domain list and licenses
            // are read once when the installer is created.
            InstallActionHandler.Add(new SystemIniFileAction(installContext, GetSystemIniFiles()), ServerRole.AppDoc, InstallationType.Appserver | InstallationType.Docserver);
            InstallActionHandler.Add(new WindowsServiceAction(InstallContext, ServerDefinitionFileUri), InstallationType.Upgrade);
            InstallActionHandler.Add(new BatchAction(InstallContext, ServerDefinitionFileUri), InstallationType.Service | InstallationType.Upgrade);
            InstallActionHandler.Add(new ApplicationAction(installContext, ServerDefinitionFileUri), InstallationType.Upgrade);
            InstallActionHandler.Add(new RabbitMqConfigurationAction(installContext), InstallationType.Service | InstallationType.Upgrade);
            // Post-install actions are a separate handler; domain values, database parameters and
            // the client TcuAction are registered there instead of in the install handler.
            PostInstallActionHandler.Add(new TssDomainValuesAction(installContext, SubSystem.Ifo), ServerRole.Server, InstallationType.DomainValues);
            PostInstallActionHandler.Add(new DatabaseParametersAction(installContext, SubSystem.Ifo, "IFO", "IFO"), ServerRole.AppDoc, InstallationType.Appserver | InstallationType.Docserver);
            PostInstallActionHandler.Add(new TcuAction(installContext, SubSystem.Ifo, ClientPart, ClientDefinitionFileUri), ServerRole.Server, InstallationType.Client);
            PostInstallActionHandler.Add(new DeleteFormsAction(installContext), InstallationType.Upgrade);
            PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));
            
            // Uninstall registers only the COM server action, created with false as its third
            // argument, unlike its install-time counterpart.
            UninstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, false));
            
            // Feature activation repeats script copying and running, then activates licensed
            // features, applies the country-dependent script package, and finally runs the
            // database package, which is marked Important.
            ActivateFeaturesActionHandler.Add(new CopyScriptsAction(installContext));
            ActivateFeaturesActionHandler.Add(new ScriptAction(installContext, SubSystem.Ifo));
            ActivateFeaturesActionHandler.Add(new ActivateLicensedFeaturesAction(installContext, SubSystem.Ifo));
            ActivateFeaturesActionHandler.Add(new TssScriptPackageAction(installContext, ServerDefinitionFileUri, SubSystem.Ifo, GetImpScriptPackagePath(installContext)));
            ActivateFeaturesActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri, GetDatabasePackagePath(installContext)), ActionImportance.Important);
            PostActivateFeaturesActionHandler.Add(new OperationalWsAction(installContext, SubSystem.Ifo));
        }

        /// <summary>
        /// Clears the Server flag from the full role set, so by default every role except Server
        /// applies.
        /// </summary>
        protected override ServerRole GetDefaultServerRole()
        {
            return ServerRoleUtils.AllServerRoles & ~ServerRole.Server;
        }

        /// <summary>
        /// Validator results over the domain names come first, followed by the install handler's
        /// results; an empty list means neither reported anything.
        /// </summary>
        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            var returnValue = new List<ParameterItem>();
            
            var ifoDependencyValidator = new IfoDependencyValidator(InstallContext);
            returnValue.AddRange(ifoDependencyValidator.CheckParameters(InstallationParameters.DomainNames));
            returnValue.AddRange(InstallActionHandler.VerifyDependencies());

            return returnValue;
        }

        /// <summary>
        /// Builds a new array on every access.
        /// </summary>
        protected override string[] TsbFilterPrefix => new[] { "IFO.", "IFO.Gateway." };

        protected override string TsbFilterKey => "IFOTsbFilter";

        /// <summary>
        /// Keeps only domains that are enabled for this subsystem on the current server. For each
        /// one it adds sections in the order Generellt, Databas, doc server, log, using that
        /// domain's license.
        /// </summary>
        private List<SystemIniFile> GetSystemIniFiles()
        {
            var result = new List<SystemIniFile>();

            foreach (var domain in InstallationParameters.DomainNames.Where(s=>InstallationParameters.IsEnabledDomain(s, SubSystem.Ifo, InstallationParametersUtil.GetThisServer(InstallationParameters))))
            {
                var license = InstallContext.GetLicenseForDomain(domain);

                var systemIniFile = GetSystemDomainIniFile(domain, SubSystem.Ifo);
                AddGenerelltSection(systemIniFile, license);
                AddDatabasSection(systemIniFile, domain);
                AddDocServerSections(systemIniFile);
                AddLogSection(systemIniFile, "LD0SRV.log");
                result.Add(systemIniFile);
            }

            return result;
        }

        /// <summary>
        /// Segment keys 0 through 9 all map to LD0V0T80, while tif, ini, png and html share
        /// LD0V0T70 and jpg gets LD0V0JPG; a new extension needs its own line here.
        /// </summary>
        private void AddDocServerSections(SystemIniFile systemIniFile)
        {
            systemIniFile.AddObject("General", "SegSize", "4000");
            systemIniFile.AddObject("General", "TableName", "GA1V0INH");
            
            systemIniFile.AddObject("0", "TableName", "LD0V0T80");
            systemIniFile.AddObject("1", "TableName", "LD0V0T80");
            systemIniFile.AddObject("2", "TableName", "LD0V0T80");
            systemIniFile.AddObject("3", "TableName", "LD0V0T80");
            systemIniFile.AddObject("4", "TableName", "LD0V0T80");
            systemIniFile.AddObject("5", "TableName", "LD0V0T80");
            systemIniFile.AddObject("6", "TableName", "LD0V0T80");
            systemIniFile.AddObject("7", "TableName", "LD0V0T80");
            systemIniFile.AddObject("8", "TableName", "LD0V0T80");
            systemIniFile.AddObject("9", "TableName", "LD0V0T80");
            
            systemIniFile.AddObject("tif", "TableName", "LD0V0T70");
            systemIniFile.AddObject("ini", "TableName", "LD0V0T70");
            systemIniFile.AddObject("png", "TableName", "LD0V0T70");
            systemIniFile.AddObject("html", "TableName", "LD0V0T70");
            systemIniFile.AddObject("jpg", "TableName", "LD0V0JPG");
        }
        private void AddDatabasSection(SystemIniFile systemIniFile, string domain)
        {
            systemIniFile.AddObject("Databas", "SQLBIBLIOTEK", "LD0B"); //Adk-dll
            systemIniFile.AddObject("Databas", "STORLEK", "5000"); //Segmentstossistlek 5000MB
            systemIniFile.AddObject("Databas", "FAKTOR", "1");
            systemIniFile.AddObject("Databas", "INDEXPROCENT", "40"); //Reservforutomhalltindexslagning
            systemIniFile.AddObject("Databas", "OWNERROLES", "db_ddladmin");
            systemIniFile.AddObject("Databas", "ROLE", "LD0ROANV");
            systemIniFile.AddObject("Databas", "GRANT", "VY");
            systemIniFile.AddObject("Databas", "EXTERNAL_ROLES", "IFOROCUST");
            // The database type is looked up for the domain with a global fallback and defaults to
            // "SqlServer". Only a case-insensitive match on "Oracle" takes the first branch; any
            // other value, including typos, gets the SQL Server settings.
            if (InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, SubSystem.Ifo, "DatabaseType", "SqlServer")
                    .Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                systemIniFile.AddObject("Databas", "BRYGGA", "LD0ORANT" + GetTssDomainUppercaseWithAtCharacter(domain)); //Valj bryggan som ska kopplas med adk
                systemIniFile.AddObject("Databas", "", "");
            }
            else
            {
                systemIniFile.AddObject("Databas", "BRYGGA", "LD0SQLNT" + GetTssDomainUppercaseWithAtCharacter(domain)); //Valj bryggan som ska kopplas med adk
                // CLI_MAXPROC goes into a separate SQLServer section and is written only in the
                // non-Oracle branch.
                systemIniFile.AddObject("SQLServer", "CLI_MAXPROC", "400");
            }
        }

        private void AddGenerelltSection(SystemIniFile systemIniFile, License license)
        {
            systemIniFile.AddObject("Generellt", "GEMPERS", "N"); 
            // LAND comes from the license resolved for this specific domain, so domains can
            // differ.
            systemIniFile.AddObject("Generellt", "LAND", license.Land ); 
        }


        /// <summary>
        /// The comparison is ordinal and case-sensitive, so only exactly "se" is rewritten. For
        /// example, "IFOServer" gets the first-letter-uppercased country inserted after its first
        /// three characters, becoming "IFOSeServer"; any other country returns the name unchanged.
        /// </summary>
        protected static string GetZipPart(IInstallContext installContext, string zipPart)
        {
            var country = installContext.GetCountry();
            if (country.Equals("se"))
            {
                return zipPart.Substring(0, 3) + country.FirstLetterToUpper() + zipPart.Substring(3);
            }
            return zipPart;
        }

        /// <summary>
        /// For "fi" the file name becomes WE.FCFi.Database.zip, and if that file is absent the
        /// generic WE.FC.Database.zip is used. No other country gets an existence check, so its
        /// country-specific path is returned even if missing.
        /// </summary>
        private string GetDatabasePackagePath(IInstallContext installContext)
        {
            var country = installContext.GetCountry().FirstLetterToUpper();
            var filename = Path.Combine(installContext.InstallationDirectories.DatabasePackagesDirectory,
                $"WE.FC{country}.Database.zip");

            // Workaround to see if Fi exists in countrycode listing
            if (country.Equals("Fi") && !System.IO.File.Exists(filename))
                return Path.Combine(installContext.InstallationDirectories.DatabasePackagesDirectory, "WE.FC.Database.zip");

            return filename;
        }

        /// <summary>
        /// Only "se" gets a country-specific script package, WE.FCSe.TssScript.zip; every other
        /// country uses the generic WE.FC.TssScript.zip.
        /// </summary>
        private static string GetImpScriptPackagePath(IInstallContext installContext)
        {
            if (installContext.GetCountry().Equals("se"))
            {
                var country = installContext.GetCountry().FirstLetterToUpper();
                return Path.Combine(installContext.InstallationDirectories.ImpScriptPackagesDirectory,
                    $"WE.FC{country}.TssScript.zip");
            }
            return Path.Combine(installContext.InstallationDirectories.ImpScriptPackagesDirectory,
                "WE.FC.TssScript.zip");
        }
    }
}
