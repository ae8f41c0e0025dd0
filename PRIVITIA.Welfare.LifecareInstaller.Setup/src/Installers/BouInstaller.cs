/*
 * Builds the Education installer by registering, in its constructor, the actions it needs into the
 * base class's handlers for install, post-install, uninstall, feature activation and
 * post-activation. Each action is tagged with the server roles, installation types or importance
 * it applies to. The rest of the class supplies data those actions take: per-domain system ini
 * contents, database API parameters, TSB filter prefixes and key, and package paths. The ini files
 * are computed once, during construction, from the installation parameters as they stand then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    /// <summary>
    /// Installer for the Education subsystem (BOU)
    /// </summary>
    public class BouInstaller : BaseSystemInstaller, ISystemInstaller
    {
        /// <inheritdoc />
        public string Name { get { return "Education"; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="installContext">The install context</param>
        public BouInstaller(InstallContext installContext) : base(installContext, false, "BOUServer", "BOUClient")
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", "BouInstaller", installContext.Package);

            /* Stop BOU prior to changes */
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Stop, TsbFilter), InstallationType.ClassicUpgrade);
            
            /* Server file extraction. */
            InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, ServerDefinitionFileUri), ServerRoleUtils.AllServerRoles, InstallationType.ClassicUpgrade | InstallationType.TranslationPatch | InstallationType.UnknownPatch);

            // Registered between the TSB stop and start actions and, like them, only for
            // ClassicUpgrade; it reads the same server definition file as the extraction step.
            InstallActionHandler.Add(new XtensionAppAction(installContext, ServerDefinitionFileUri), InstallationType.ClassicUpgrade);

            /* Start BOU after changes */
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Start, TsbFilter), InstallationType.ClassicUpgrade);
            
            /* Client file extraction. */
            InstallActionHandler.Add(new FileExtractAction(installContext, ClientPart, null), ServerRole.Bou, InstallationType.ClientInstall);
            // Registered with no role, installation type or importance argument, unlike its
            // neighbours, so it relies on whatever that Add overload applies by default.
            InstallActionHandler.Add(new SetMetaServiceUriAction(installContext));

            // These three steps are limited to ClassicInstall. The copy and script pair is
            // registered again in ActivateFeaturesActionHandler below, so it is also part of
            // feature activation.
            InstallActionHandler.Add(new CopyScriptsAction(installContext), ServerRole.Bou, InstallationType.ClassicInstall);
            InstallActionHandler.Add(new PublicAddressAction(installContext, SubSystem.Bou), InstallationType.ClassicInstall);
            InstallActionHandler.Add(new ScriptAction(installContext, SubSystem.Bou), ServerRole.Bou, InstallationType.ClassicInstall);

            /* Register COM servers */
            InstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, true), InstallationType.ClassicUpgrade, ActionImportance.Normal);

            /* TSS and service setup */
            InstallActionHandler.Add(new TitanConfigFilesAction(installContext), InstallationType.Install);
            // Marked Important and limited to the Bou role and Update installations; the
            // feature-activation variant below also takes the database package path.
            InstallActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri), ServerRole.Bou, InstallationType.Update, ActionImportance.Important);
            // GetSystemIniFiles is called here, inside the constructor, so the list reflects only
            // the domains enabled when this installer is built.
            InstallActionHandler.Add(new SystemIniFileAction(installContext, GetSystemIniFiles()), ServerRole.Bou | ServerRole.Database, InstallationType.Install | InstallationType.Upgrade);
            InstallActionHandler.Add(new WindowsServiceAction(InstallContext, ServerDefinitionFileUri), InstallationType.ClassicUpgrade, ActionImportance.Normal);
            InstallActionHandler.Add(new BatchAction(InstallContext, ServerDefinitionFileUri), InstallationType.ClassicUpgrade | InstallationType.ClassicDeploy, ActionImportance.Normal);

            /* IIS setup */
            InstallActionHandler.Add(new ApplicationAction(installContext, ServerDefinitionFileUri), InstallationType.ClassicUpgrade);

            // Post-install actions live in a separate handler from the install actions above; this
            // one applies only to DomainConfiguration on the Bou role.
            PostInstallActionHandler.Add(new TssDomainValuesAction(installContext, SubSystem.Bou), ServerRole.Bou, InstallationType.DomainConfiguration);

            /* Set parameters in BOU database TSS. */
            PostInstallActionHandler.Add(new DatabaseParametersAction(installContext, SubSystem.Bou, "BoU", "BOU", DbApiParameters),
                ServerRole.Bou | ServerRole.Database,
                InstallationType.Install | InstallationType.Upgrade);

            // Pairs with the client FileExtractAction above: same ClientPart, Bou role and
            // ClientInstall type, plus the client definition file.
            PostInstallActionHandler.Add(new TcuAction(installContext, SubSystem.Bou, ClientPart, ClientDefinitionFileUri), ServerRole.Bou, InstallationType.ClientInstall);

            PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));

            // Same action as the COM registration above but with false as its last argument; no
            // role or installation-type filter is given here.
            UninstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, false), ActionImportance.Normal);

            // Feature activation repeats the script steps, then adds licensed features, the TSS
            // script package and the database package, with no role or type filters; only the
            // database step is marked Important.
            ActivateFeaturesActionHandler.Add(new CopyScriptsAction(installContext));
            ActivateFeaturesActionHandler.Add(new ScriptAction(installContext, SubSystem.Bou));
            ActivateFeaturesActionHandler.Add(new ActivateLicensedFeaturesAction(installContext, SubSystem.Bou));
            ActivateFeaturesActionHandler.Add(new TssScriptPackageAction(installContext, ServerDefinitionFileUri, SubSystem.Bou, GetImpScriptPackagePath(installContext)));
            ActivateFeaturesActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri, GetDatabasePackagePath(installContext)), ActionImportance.Important);

            PostActivateFeaturesActionHandler.Add(new OperationalWsAction(installContext, SubSystem.Bou));
        }

        /// <inheritdoc />
        protected override ServerRole GetDefaultServerRole()
        {
            // Used when no role is configured: the Database and Web flags combined, whereas the
            // client installer defaults to Bou alone.
            return ServerRole.Database | ServerRole.Web;
        }

        /// <inheritdoc />
        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            // Validator results for the domain names come first in the returned list, followed by
            // those reported by the registered install actions.
            var resultItemList = new List<ParameterItem>();
            var bouDependencyValidator = new BouDependencyValidator(InstallContext);
            resultItemList.AddRange(bouDependencyValidator.CheckParameters(InstallationParameters.DomainNames));
            resultItemList.AddRange(InstallActionHandler.VerifyDependencies());

            return resultItemList;
        }

        /// <inheritdoc />
        protected override string[] TsbFilterPrefix
        {
            get
            {
                return new[] { "BoU.", "BoU_Gy.", "BoU_Ks.", "BoU_Pr.", "BoU_Gi.", "BoU.Gateway." };
            }
        }

        /// <inheritdoc />
        protected override string TsbFilterKey
        {
            get
            {
                return "BoUTsbFilter";
            }
        }

        /// <summary>
        /// Passed to DatabaseParametersAction; each read builds a new dictionary holding only
        /// CURSOR_MAX set to "6".
        /// </summary>
        private IDictionary<string, string> DbApiParameters
        {
            get
            {
                return new Dictionary<string, string> {
                    { "CURSOR_MAX", "6" }
                };
            }
        }

        /// <summary>
        /// Produces one ini file per domain enabled for Bou on this server, filling sections in a
        /// fixed order: Generellt, Databas, document server sections, then the log section naming
        /// KJ1SRV.LOG. An empty domain list, or one where no domain is enabled, yields an empty
        /// list.
        /// </summary>
        private List<SystemIniFile> GetSystemIniFiles()
        {
            var systemIniFiles = new List<SystemIniFile>();

            foreach (var domain in InstallationParameters.DomainNames)
            {
                if (!InstallationParameters.IsEnabledDomain(domain, SubSystem.Bou, InstallationParameters.GetThisServer()))
                {
                    continue;
                }

                // The license is fetched only for enabled domains and is used solely for the LAND
                // value.
                License license = InstallContext.GetLicenseForDomain(domain);
                SystemIniFile systemIniFile = GetSystemDomainIniFile(domain, SubSystem.Bou);

                AddGenerelltSection(systemIniFile, license);
                AddDatabasSection(systemIniFile, domain);
                AddDocServerSections(systemIniFile);
                AddLogSection(systemIniFile, "KJ1SRV.LOG");
                systemIniFiles.Add(systemIniFile);
            }

            return systemIniFiles;
        }

        private void AddGenerelltSection(SystemIniFile systemIniFile, License license)
        {
            systemIniFile.AddObject("Generellt", "LAND", license.Land);
        }

        private void AddDatabasSection(SystemIniFile systemIniFile, string domain)
        {
            // DatabaseType is looked up for the domain first, then globally, and becomes
            // "SqlServer" when neither is set.
            var databaseType = InstallationParameters.GetWithDomainAndGlobalFallback(domain, SubSystem.Bou, "DatabaseType", "SqlServer");

            systemIniFile.AddObject("Databas", "SQLBIBLIOTEK", "KJ1B");
            systemIniFile.AddObject("Databas", "STORLEK", "8000");
            systemIniFile.AddObject("Databas", "FAKTOR", "1");
            systemIniFile.AddObject("Databas", "INDEXPROCENT", "50");
            systemIniFile.AddObject("Databas", "OWNERROLES", "db_ddladmin");
            systemIniFile.AddObject("Databas", "ROLE", "KJ1ROANV");

            // The match ignores case, so "oracle" or "ORACLE" selects the Oracle branch and any
            // other value, including the default, takes the SQL Server branch. For example,
            // "Oracle" gives BRYGGA as "KJ1ORANT" followed by the domain suffix, while "SqlServer"
            // gives "KJ1SQLNT" plus the same suffix.
            if (databaseType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                systemIniFile.AddObject("Databas", "BRYGGA", "KJ1ORANT" + GetTssDomainUppercaseWithAtCharacter(domain));
            else
            {
                systemIniFile.AddObject("Databas", "BRYGGA", "KJ1SQLNT" + GetTssDomainUppercaseWithAtCharacter(domain));
                // CLI_MAXPROC is written only in the non-Oracle branch, under its own SQLServer
                // section.
                systemIniFile.AddObject("SQLServer", "CLI_MAXPROC", "400");
            }
        }

        private void AddDocServerSections(SystemIniFile systemIniFile)
        {
            // The General section names GA1V0INH, while every file extension listed below maps to
            // GA1V0IMG instead.
            systemIniFile.AddObject("General", "TableName", "GA1V0INH");
            systemIniFile.AddObject("General", "SegSize", "4000");
            systemIniFile.AddObject("General", "Encode", "0");

            systemIniFile.AddObject("bmp", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("doc", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("docx", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("pdf", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("gif", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("tif", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("tiff", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("ini", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("png", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("html", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("jpg", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("jpeg", "TableName", "GA1V0IMG");
            systemIniFile.AddObject("zip", "TableName", "GA1V0IMG");
        }

        private static string GetDatabasePackagePath(IInstallContext installContext)
        {
            // Resolved in the constructor for the feature-activation DatabaseAction, under the
            // configured database packages directory.
            return Path.Combine(installContext.InstallationDirectories.DatabasePackagesDirectory, "WE.Education.Database.zip");
        }

        private static string GetImpScriptPackagePath(IInstallContext installContext)
        {
            return Path.Combine(installContext.InstallationDirectories.ImpScriptPackagesDirectory, "WE.Education.TssScript.zip");
        }
    }
}
