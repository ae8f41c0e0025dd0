/*
 * Sets up the installer for the Kar subsystem by filling the base class's action handlers
 * (install, post-install, uninstall, activate-features and post-activate-features) in the
 * constructor, each action optionally limited by server role, installation type and importance.
 * The system ini files are built eagerly during construction: one file per domain that is enabled
 * for Kar on this server, filled section by section from installation parameters and the domain's
 * license. Dependency checks combine a Kar-specific validator with the checks exposed by the
 * install handler. The two package paths are fixed file names joined onto directories taken from
 * the install context.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    public class KarInstaller : BaseSystemInstaller, ISystemInstaller
    {
        public KarInstaller(InstallContext installContext) : base(installContext, false, "KARServer", "KARClient")
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", new object[]
            {
               "KarInstaller",
               installContext.Package
            });

            // Both TsbActions share the same StoppedBrokers object, and the server-part extraction
            // is registered between the Stop and the Start action, so file extraction sits inside
            // that stop/start bracket in the install list.
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Stop, TsbFilter), InstallationType.File);
            // The server part is extracted for all server roles and for every installation type
            // listed here, unlike the client part below.
            InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, ServerDefinitionFileUri), ServerRoleUtils.AllServerRoles, InstallationType.Database | InstallationType.Import | InstallationType.Script | InstallationType.Service | InstallationType.File);
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Start, TsbFilter), InstallationType.File);
            // The client part is extracted only for the DevelopmentClient role and Configuration
            // installs, and is given no definition file URI.
            InstallActionHandler.Add(new FileExtractAction(installContext, ClientPart, null), ServerRole.DevelopmentClient, InstallationType.Configuration);

            InstallActionHandler.Add(new SetMetaServiceUriAction(installContext));
            InstallActionHandler.Add(new CopyScriptsAction(installContext), ServerRole.DevelopmentClient, InstallationType.Import | InstallationType.Script);
            InstallActionHandler.Add(new PublicAddressAction(installContext, SubSystem.Kar), InstallationType.Import);
            InstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, true), InstallationType.File, ActionImportance.Normal);
            InstallActionHandler.Add(new TitanConfigFilesAction(installContext, null), InstallationType.Base);
            InstallActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri, null), ServerRole.DevelopmentClient, InstallationType.Database, ActionImportance.Important);
            // GetSystemIniFiles runs here, while the constructor is running, so the ini contents
            // reflect the installation parameters and licenses as they are when the installer is
            // created.
            InstallActionHandler.Add(new SystemIniFileAction(installContext, GetSystemIniFiles()), ServerRole.DevelopmentClient | ServerRole.Server, InstallationType.Entire);
            InstallActionHandler.Add(new WindowsServiceAction(InstallContext, ServerDefinitionFileUri, null), InstallationType.File, ActionImportance.Normal);
            InstallActionHandler.Add(new BatchAction(InstallContext, ServerDefinitionFileUri), InstallationType.Service | InstallationType.File, ActionImportance.Normal);
            InstallActionHandler.Add(new ApplicationAction(installContext, ServerDefinitionFileUri, null), InstallationType.File);

            PostInstallActionHandler.Add(new TssDomainValuesAction(installContext, Common.Installer.SubSystem.Kar), ServerRole.DevelopmentClient, InstallationType.Script);
            PostInstallActionHandler.Add(new DatabaseParametersAction(installContext, Common.Installer.SubSystem.Kar, "KAR", "KAR", null), ServerRole.DevelopmentClient | ServerRole.Server, InstallationType.Entire);
            PostInstallActionHandler.Add(new TcuAction(installContext, Common.Installer.SubSystem.Kar, ClientPart, ClientDefinitionFileUri), ServerRole.DevelopmentClient, InstallationType.Configuration);
            PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));

            // Uninstall uses the same COM registration action type as the install list, but is
            // built with false instead of true.
            UninstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, false), ActionImportance.Normal);

            // Activating features copies scripts, activates licensed features, then applies the
            // script package and the database package, whose paths come from the two static
            // helpers at the end of the class.
            ActivateFeaturesActionHandler.Add(new CopyScriptsAction(installContext));
            ActivateFeaturesActionHandler.Add(new ActivateLicensedFeaturesAction(installContext, Common.Installer.SubSystem.Kar));
            ActivateFeaturesActionHandler.Add(new TssScriptPackageAction(installContext, ServerDefinitionFileUri, Common.Installer.SubSystem.Kar, GetImpScriptPackagePath(installContext)));
            ActivateFeaturesActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri, GetDatabasePackagePath(installContext)), ActionImportance.Important);

            PostActivateFeaturesActionHandler.Add(new OperationalWsAction(installContext, SubSystem.Kar, null));
        }

        /// <summary>
        /// The default role is the union of Server, Front, Back and Integration.
        /// </summary>
        protected override ServerRole GetDefaultServerRole()
        {
            return ServerRole.Server | ServerRole.Front | ServerRole.Back | ServerRole.Integration;
        }

        public string Name => "Population";

        /// <summary>
        /// Kar's domain parameter checks are added first and the install handler's dependency items
        /// follow. The list can be empty when neither check reports anything.
        /// </summary>
        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            var parameterItems = new List<ParameterItem>();
            var dependencyValidator = new KarDependencyValidator(InstallContext);
            parameterItems.AddRange(dependencyValidator.CheckParameters(InstallationParameters.DomainNames));
            parameterItems.AddRange(InstallActionHandler.VerifyDependencies());

            return parameterItems;
        }

        /// <summary>
        /// Overrides of base-class members that give this subsystem's broker filter prefix and key.
        /// </summary>
        protected override string[] TsbFilterPrefix => new string[] { "KAR." };

        protected override string TsbFilterKey => "KARTsbFilter";

        /// <summary>
        /// Returns an empty list when no domain is enabled for Kar on the current server, and the
        /// SystemIniFileAction then receives no files.
        /// </summary>
        private List<SystemIniFile> GetSystemIniFiles()
        {
            var systemIniFiles = new List<SystemIniFile>();
            foreach (var domain in InstallationParameters.DomainNames)
            {
                // The enabled check combines the domain, the Kar subsystem and the server returned
                // by GetThisServer, so the same domain list can produce different files on
                // different servers.
                if (InstallationParameters.IsEnabledDomain(domain, SubSystem.Kar, InstallationParametersUtil.GetThisServer(InstallationParameters)))
                {
                    var license = InstallContext.GetLicenseForDomain(domain);

                    // The file name is built from "kar" and the domain, which gives each enabled
                    // domain its own file.
                    var systemIniFile = new SystemIniFile(GetSystemIniFileName("kar", domain));
                    AddGenerelltSection(systemIniFile, license);
                    AddDatabasSection(systemIniFile, domain);
                    AddLogSection(systemIniFile, "KIFSRV.LOG");
                    systemIniFiles.Add(systemIniFile);
                }
            }
            return systemIniFiles;
        }

        private void AddGenerelltSection(SystemIniFile systemIniFile, License license)
        {
            // LAND is taken from the license fetched for this domain in GetSystemIniFiles.
            systemIniFile.AddObject("Generellt", "LAND", license.Land);
        }

        private void AddDatabasSection(SystemIniFile systemIniFile, string domain)
        {
            // DBUSER, OWNER and the SQL Server DBNAME are read with GetDomainValue directly, while
            // most other settings go through GetWithDomainAndGlobalFallback; both calls here
            // default to an empty string.
            systemIniFile.AddObject("Databas", "DBUSER", InstallationParameters.GetDomainValue(domain, SubSystem.Kar, "DatabaseUser", ""));
            systemIniFile.AddObject("Databas", "SQLBIBLIOTEK", "KIFB");
            systemIniFile.AddObject("Databas", "OWNER", InstallationParameters.GetDomainValue(domain, SubSystem.Kar, "TableOwner", ""));
            systemIniFile.AddObject("Databas", "STORLEK", "900");
            systemIniFile.AddObject("Databas", "FAKTOR", "1");
            systemIniFile.AddObject("Databas", "INDEXPROCENT", "40");
            systemIniFile.AddObject("Databas", "VY", "AUTO");
            systemIniFile.AddObject("Databas", "DBB_PATH", ".\\");
            systemIniFile.AddObject("Databas", "OWNERROLES", "db_ddladmin");
            systemIniFile.AddObject("Databas", "ROLE", "KIFROANV");
            systemIniFile.AddObject("Databas", "GRANT", "VY");
            // SERVER and DBTYP are written with the same DatabaseType lookup, which defaults to
            // "SqlServer".
            systemIniFile.AddObject("Databas", "SERVER", InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, SubSystem.Kar, "DatabaseType", "SqlServer"));
            systemIniFile.AddObject("Databas", "DBTYP", InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, SubSystem.Kar, "DatabaseType", "SqlServer"));
            systemIniFile.AddObject("Databas", "EXTERNAL_ROLES", "KARROCUST");

            // The comparison ignores case under the current culture, so "Oracle" or "oracle"
            // selects the Oracle branch. Any other value, including the "SqlServer" default when
            // nothing is set, falls through to the SQL Server branch.
            if (InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, SubSystem.Kar, "DatabaseType", "SqlServer").Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                // The BRYGGA value is a fixed prefix plus the result of
                // GetTssDomainUppercaseWithAtCharacter. Only the prefix differs between the two
                // branches.
                systemIniFile.AddObject("Databas", "BRYGGA", "KIFORANT" + GetTssDomainUppercaseWithAtCharacter(domain));
                systemIniFile.AddObject("Databas", "SYSTEMANV", InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, SubSystem.Kar, "SystemDbUser", ""));
                systemIniFile.AddObject("Databas", "", "");
                systemIniFile.AddObject("Oracle", "INDTABLESPACE", "PROIDX");
                systemIniFile.AddObject("Oracle", "DEFTABLESPACE", "PROCAP");
                systemIniFile.AddObject("Oracle", "TEMPTABLESPACE", "TEMP");
                // For Oracle the DatabaseConnect value becomes ORACLEALIAS. The SQL Server branch
                // writes the same parameter as SERVERNAMN instead.
                systemIniFile.AddObject("Oracle", "ORACLEALIAS", InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, SubSystem.Kar, "DatabaseConnect", ""));
            }
            else
            {
                systemIniFile.AddObject("Databas", "BRYGGA", "KIFSQLNT" + GetTssDomainUppercaseWithAtCharacter(domain));
                systemIniFile.AddObject("Databas", "SERVERNAMN", InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, SubSystem.Kar, "DatabaseConnect", ""));
                systemIniFile.AddObject("Databas", "SYSTEMANV", InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, SubSystem.Kar, "SystemDbUser", ""));
                // The database name is written only in the SQL Server branch, and it uses the
                // domain-level lookup.
                systemIniFile.AddObject("SQLServer", "DBNAME", InstallationParameters.GetDomainValue(domain, SubSystem.Kar, "Database", ""));
                systemIniFile.AddObject("SQLServer", "CLI_MAXPROC", "600");
                systemIniFile.AddObject("SQLServer", "DEFSEGMENT", "PRIMARY");
            }
        }

        /// <summary>
        /// These helpers are static and take the context as a parameter. Path.Combine joins the
        /// directory and the file name, so a directory of C:\Packages yields
        /// C:\Packages\WE.Asukas.Database.zip.
        /// </summary>
        private static string GetDatabasePackagePath(IInstallContext installContext)
        {
            return Path.Combine(installContext.InstallationDirectories.DatabasePackagesDirectory, "WE.Asukas.Database.zip");
        }

        private static string GetImpScriptPackagePath(IInstallContext installContext)
        {
            // This works like the database helper, but uses the ImpScriptPackagesDirectory and the
            // script package file name.
            return Path.Combine(installContext.InstallationDirectories.ImpScriptPackagesDirectory, "WE.Asukas.TssScript.zip");
        }
    }
}
