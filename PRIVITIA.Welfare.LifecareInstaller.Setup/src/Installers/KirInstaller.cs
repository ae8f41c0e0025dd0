/*
 * Registers the installation steps for the KIR subsystem and builds the per-domain system ini
 * files that subsystem needs; the subsystem's display name is "Population". The constructor fills
 * five handlers inherited from the base installer: install, post-install, uninstall, activate
 * features and post-activate features. Each entry can be limited to server roles, installation
 * types and an importance level. GetSystemIniFiles runs once, when the SystemIniFileAction is
 * created in the constructor, and fills sections for each enabled domain. VerifyDependencies
 * merges domain validation results with the install handler's own checks, and the two TsbFilter
 * overrides give the prefixes and key the base class reads.
 */
using System.Collections.Generic;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
	/// <summary>
	/// All configuration happens in the constructor, so an instance is fully set up as soon as it
	/// is created.
	/// </summary>
	public class KirInstaller : BaseSystemInstaller, ISystemInstaller
    {
        /// <summary>
        /// Returns a fixed display name that differs from the KIR identifiers used everywhere else
        /// in the class.
        /// </summary>
        public string Name { get { return "Population"; } }

        public KirInstaller(InstallContext installContext)
            : base(installContext, false, "KIRServer", "KIRClient")
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", nameof(KirInstaller), installContext.Package);

            //Install Action handler
                InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Stop, TsbFilter), InstallationType.Upgrade);
                // Extraction applies to every server role and five installation types. For Upgrade
                // it is registered between the stop and start TsbAction entries, which share the
                // same StoppedBrokers object and TsbFilter.
                InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, ServerDefinitionFileUri), ServerRoleUtils.AllServerRoles, InstallationType.SoftwareOnly | InstallationType.Upgrade | InstallationType.UpdateOnly | InstallationType.DatabasePackage | InstallationType.DatabaseOnly);
                InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Start, TsbFilter), InstallationType.Upgrade);
                // Client files are extracted only on AppHost servers, and only for ClientPackages
                // installs.
                InstallActionHandler.Add(new FileExtractAction(installContext, ClientPart), ServerRole.AppHost, InstallationType.ClientPackages);
                // No role or type is passed, so this entry gets whatever defaults this Add
                // overload applies.
                InstallActionHandler.Add(new SetMetaServiceUriAction(installContext));
                InstallActionHandler.Add(new CopyScriptsAction(installContext), ServerRole.AppHost, InstallationType.Everything);
                InstallActionHandler.Add(new PublicAddressAction(installContext, SubSystem.KIR), InstallationType.UpdateOnly);
                InstallActionHandler.Add(new ScriptAction(installContext, SubSystem.KIR), ServerRole.AppHost, InstallationType.UpdateOnly);
                InstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri), InstallationType.Upgrade);
                InstallActionHandler.Add(new TitanConfigFilesAction(installContext), InstallationType.ConfigurationOnly);
                // This is the only install action marked Important; it is limited to AppHost for
                // DatabaseOnly installs.
                InstallActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri), ServerRole.AppHost, InstallationType.DatabaseOnly, ActionImportance.Important);
				// GetSystemIniFiles is called while the constructor runs, so the ini content
				// reflects the parameters and licenses available at construction.
				InstallActionHandler.Add(new SystemIniFileAction(installContext, GetSystemIniFiles()), ServerRole.Database | ServerRole.AppHost, InstallationType.ConfigurationOnly | InstallationType.ParametersOnly);
                InstallActionHandler.Add(new WindowsServiceAction(InstallContext, ServerDefinitionFileUri), InstallationType.Upgrade);
                InstallActionHandler.Add(new BatchAction(InstallContext, ServerDefinitionFileUri), InstallationType.Upgrade | InstallationType.SoftwareOnly);
                InstallActionHandler.Add(new ApplicationAction(installContext, ServerDefinitionFileUri), InstallationType.Upgrade);
                InstallActionHandler.Add(new RabbitMqConfigurationAction(installContext), InstallationType.Upgrade | InstallationType.SoftwareOnly);
                 //End Install Action handler
             
			     //Post Install Action handler
				PostInstallActionHandler.Add(new TssDomainValuesAction(installContext, SubSystem.KIR), ServerRole.AppHost, InstallationType.DatabasePackage);
				// Targets the same roles and installation types as the SystemIniFileAction
				// registered above.
				PostInstallActionHandler.Add(new DatabaseParametersAction(installContext, SubSystem.KIR,"KIR","KIR"), ServerRole.Database| ServerRole.AppHost, InstallationType.ConfigurationOnly | InstallationType.ParametersOnly);
                PostInstallActionHandler.Add(new TcuAction(installContext, SubSystem.KIR, ClientPart, ClientDefinitionFileUri), ServerRole.AppHost, InstallationType.ClientPackages);
                PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));
                 //End Post Install Action handler
  
				
				//Uninstall Action handler
				UninstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, register: false));
                 //End Uninstall Action handler
   
				 //Activate Features Action Handler
				ActivateFeaturesActionHandler.Add(new CopyScriptsAction(installContext));
				// Feature activation repeats the copy-then-run script pair used for UpdateOnly
				// installs, here without role or type limits.
				ActivateFeaturesActionHandler.Add(new ScriptAction(installContext, SubSystem.KIR));
                ActivateFeaturesActionHandler.Add(new ActivateLicensedFeaturesAction(installContext, SubSystem.KIR));
				// The script package path comes from GetImpScriptPackagePath below.
				ActivateFeaturesActionHandler.Add(new TssScriptPackageAction(installContext, ServerDefinitionFileUri, SubSystem.KIR, GetImpScriptPackagePath(installContext)));
				// Unlike the install-time DatabaseAction, this one also receives the database
				// package path; it is the only Important entry in this handler.
				ActivateFeaturesActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri, GetDatabasePackagePath(installContext)), ActionImportance.Important);
                 //End Activate Features Action Handler
                
                 //Post Activate Features Action Handler
                PostActivateFeaturesActionHandler.Add(new OperationalWsAction(installContext, SubSystem.KIR));
                 //End Post Activate Features Action Handler
        }

        #region Overrides
        protected override ServerRole GetDefaultServerRole()
        {
            // The roles are combined as flags; AppHost is not among the defaults.
            return ServerRole.Web | ServerRole.Database | ServerRole.Licence | ServerRole.Ods;
        }
        
        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            // Validator results for the configured domains come first, then the install handler's
            // results; the list is empty when neither reports anything.
            var parameterItems = new List<ParameterItem>();
            var dependencyValidator = new KirDependencyValidator(InstallContext);
            parameterItems.AddRange(dependencyValidator.CheckParameters(InstallationParameters.DomainNames));
            parameterItems.AddRange(InstallActionHandler.VerifyDependencies());
            return parameterItems;
        }
        #endregion
        #region TsbFilter
        protected override string[] TsbFilterPrefix
        {
            // A new two-element array is returned on every read.
            get { return new[] { "KIR.", "KIR.Gateway." }; }
        }

        protected override string TsbFilterKey
        {
            get { return "KIRTsbFilter"; }
        }
        #endregion

        #region Private
        /// <summary>
        /// Produces one ini file per domain enabled for KIR on this server. For example, three
        /// domains with two enabled give two files; with none enabled the list is empty.
        /// </summary>
        private List<SystemIniFile> GetSystemIniFiles()
        {
            var result = new List<SystemIniFile>();
            foreach (var domain in InstallationParameters.DomainNames)
            {
                if (InstallationParameters.IsEnabledDomain(domain, SubSystem.KIR, InstallationParametersUtil.GetThisServer(InstallationParameters)))
                {
                    // The license is looked up per domain because both the general and RSV
                    // sections read from it.
                    var license = InstallContext.GetLicenseForDomain(domain);

                    // Sections are added in the order general, database, RSV, log, and the log
                    // file name is fixed.
                    var systemIniFile = GetSystemDomainIniFile(domain, SubSystem.KIR);
                    AddGenerelltSection(systemIniFile, license);
                    AddDatabasSection(systemIniFile, domain);
                    AddRSVSection(systemIniFile, license);
                    AddLogSection(systemIniFile, "KI0SRV.log");

                    result.Add(systemIniFile);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the license's country value as LAND in the Generellt section.
        /// </summary>
        private static void AddGenerelltSection(SystemIniFile systemIniFile, License license)
        {
            systemIniFile.AddObject("Generellt", "LAND", license.Land);
        }

        /// <summary>
        /// Fixed database settings are written first; the BRYGGA entry is then chosen by database
        /// type.
        /// </summary>
        private void AddDatabasSection(SystemIniFile systemIniFile, string domain)
        {
            systemIniFile.AddObject("Databas", "SQLBIBLIOTEK", "KI0B");
            systemIniFile.AddObject("Databas", "STORLEK", "2000");
            systemIniFile.AddObject("Databas", "INDEXPROCENT", "40");
            systemIniFile.AddObject("Databas", "OWNERROLES", "db_ddladmin");
            systemIniFile.AddObject("Databas", "ROLE", "KI0ROANV");
            systemIniFile.AddObject("Databas", "VY", "AUTO");
            systemIniFile.AddObject("Databas", "EXTERNAL_ROLES", "KIRROCUST");

            // "SqlServer" is passed as the fallback value for when DatabaseType is not found at
            // domain or global level.
            var databaseType = InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, SubSystem.KIR, "DatabaseType", "SqlServer");
            // The comparison ignores case, so "oracle" or "ORACLE" selects this branch. Any other
            // value, including an unrecognised one, takes the else branch, which also writes
            // CLI_MAXPROC into a separate SQLServer section.
            if (databaseType.Equals("Oracle", System.StringComparison.CurrentCultureIgnoreCase))
            {
                systemIniFile.AddObject("Databas", "BRYGGA", $"KI0ORANT{GetTssDomainUppercaseWithAtCharacter(domain)}");
                systemIniFile.AddObject("Databas", "", "");
            }
            else
            {
                systemIniFile.AddObject("Databas", "BRYGGA", $"KI0SQLNT{GetTssDomainUppercaseWithAtCharacter(domain)}");
                systemIniFile.AddObject("SQLServer", "CLI_MAXPROC", "600");
            }
        }

        /// <summary>
        /// Every RSV entry is a fixed literal; only DB_KID, in the Services section, depends on the
        /// license.
        /// </summary>
        private void AddRSVSection(SystemIniFile systemIniFile, License license)
        {
            systemIniFile.AddObject("RSV", "SERVER", "DtDRSV");
            systemIniFile.AddObject("RSV", "PORT", "8443");
            systemIniFile.AddObject("RSV", "KUNDID", "????????");
            systemIniFile.AddObject("RSV", "BESTID", "165565596151 ????????-FO01-00??");
            systemIniFile.AddObject("RSV", "BESTÄLLNINGSID", "????????-FO02-00??");
            systemIniFile.AddObject("RSV", "ORGNR", "556505-1234");
            systemIniFile.AddObject("RSV", "NAMN", "MONSTERBY KOMMUN");
            systemIniFile.AddObject("RSV", "ADRESS", "STORGATAN 5");
            systemIniFile.AddObject("RSV", "POSTNR", "12345");
            systemIniFile.AddObject("RSV", "POSTORT", "MÖNSTERBY");
            systemIniFile.AddObject("RSV", "KONTAKT", "Karl Exempelsson");
            systemIniFile.AddObject("RSV", "AVDELNING", "Socialkontoret");
            systemIniFile.AddObject("RSV", "TELEFON", "020-12345");
            systemIniFile.AddObject("RSV", "MEDIAID", "INFO.NAV");
            systemIniFile.AddObject("RSV", "PATH_FILENAME", @"A:\infilRSV.dat");
            systemIniFile.AddObject("Services", "DB_KID", license.Kid.ToIntString());
        }

        private static string GetDatabasePackagePath(IInstallContext installContext)
        {
            // For example, a packages directory of C:\Pkg gives C:\Pkg\WE.KIR.Database.zip; the
            // result is passed to the feature-activation DatabaseAction.
            return Path.Combine(installContext.InstallationDirectories.DatabasePackagesDirectory, "WE.KIR.Database.zip");
        }

        private static string GetImpScriptPackagePath(IInstallContext installContext)
        {
            // Built like the database path but from the script packages directory; the result is
            // passed to TssScriptPackageAction.
            return Path.Combine(installContext.InstallationDirectories.ImpScriptPackagesDirectory, "WE.KIR.TssScript.zip");
        }
        #endregion
    }
}
