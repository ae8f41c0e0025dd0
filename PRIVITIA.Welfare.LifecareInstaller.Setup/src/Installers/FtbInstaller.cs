/*
 * Sets up the installer for the "Invoice and Remittance (FtB)" subsystem. The constructor
 * registers actions with several handlers: install, post-install, uninstall, activate-features and
 * post-activate-features. Each action is tied to a server role and installation-type filter, and
 * some carry an importance level. When the country is "se", the constructor picks country-specific
 * zip parts and package paths. The installer also builds one system ini file per domain enabled on
 * this server. VerifyDependencies merges domain parameter checks with the install handler's own
 * dependency checks.
 */
using System.Collections.Generic;
using System.IO;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.DependencyValidators;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
	public class FtbInstaller : BaseSystemInstaller, ISystemInstaller
	{
		public string Name
		{
			get
			{
				return "Invoice and Remittance (FtB)";
			}
		}

		public FtbInstaller(InstallContext installContext)
			: base(installContext, false, GetZipPart(installContext, "FTBServer"), GetZipPart(installContext, "FTBClient"))
		{
			Log.TraceMsg(Common.Log.LogEventType.Verbose, "Initializing {0} {1}", "FtbInstaller", installContext.Package);
			// The Stop registration comes before the server extract and the Start registration
			// after it, both filtered by TsbFilter. All three are limited to
			// UpdateBetweenQaAndProdServers.
			InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Stop, TsbFilter), InstallationType.UpdateBetweenQaAndProdServers);
			// The server part is extracted for every server role and across five installation
			// types, unlike most actions here, which use one or two.
			InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, ServerDefinitionFileUri), ServerRoleUtils.AllServerRoles, InstallationType.UpdateBetweenQaAndProdServers | InstallationType.UpdateOnQaServers | InstallationType.UpdateOnProdServers | InstallationType.UpdateOnTestServers | InstallationType.Upgrade);
			InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Start, TsbFilter), InstallationType.UpdateBetweenQaAndProdServers);
			// Client extraction passes null instead of a definition file URI and applies only to
			// Primary on InstallOnClient.
			InstallActionHandler.Add(new FileExtractAction(installContext, ClientPart, null), ServerRole.Primary, InstallationType.InstallOnClient);
			InstallActionHandler.Add(new SetMetaServiceUriAction(installContext));
			InstallActionHandler.Add(new CountrySpecificFilesAction(installContext, CountrySpecificDirectories), InstallationType.UpdateBetweenQaAndProdServers, ActionImportance.Normal);
			InstallActionHandler.Add(new CopyScriptsAction(installContext), ServerRole.Primary, InstallationType.UpdateOnProdServers | InstallationType.UpdateOnTestServers);
			InstallActionHandler.Add(new PublicAddressAction(installContext, SubSystem.FtB), InstallationType.UpdateOnProdServers);
			InstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri), InstallationType.UpdateBetweenQaAndProdServers, ActionImportance.Normal);
			InstallActionHandler.Add(new TitanConfigFilesAction(installContext), InstallationType.NewInstallation);
			InstallActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri), ServerRole.Primary, InstallationType.Upgrade, ActionImportance.Important);
			InstallActionHandler.Add(new SystemIniFileAction(installContext, GetSystemIniFiles()), ServerRole.Status | ServerRole.Primary, InstallationType.NewInstallation | InstallationType.Reconfigure);
			InstallActionHandler.Add(new WindowsServiceAction(InstallContext, ServerDefinitionFileUri), InstallationType.UpdateBetweenQaAndProdServers, ActionImportance.Normal);
			InstallActionHandler.Add(new BatchAction(InstallContext, ServerDefinitionFileUri), InstallationType.UpdateBetweenQaAndProdServers | InstallationType.UpdateOnQaServers, ActionImportance.Normal);
			InstallActionHandler.Add(new ApplicationAction(installContext, ServerDefinitionFileUri), InstallationType.UpdateBetweenQaAndProdServers);
			PostInstallActionHandler.Add(new TssDomainValuesAction(installContext, SubSystem.FtB), ServerRole.Primary, InstallationType.UpdateOnTestServers);
			PostInstallActionHandler.Add(new DatabaseParametersAction(installContext, SubSystem.FtB, "FtB", "FtB"), ServerRole.Status | ServerRole.Primary, InstallationType.NewInstallation | InstallationType.Reconfigure);
			PostInstallActionHandler.Add(new TcuAction(installContext, SubSystem.FtB, ClientPart, ClientDefinitionFileUri), ServerRole.Primary, InstallationType.InstallOnClient);
			PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));
			// Uninstall reuses RegisterComServerAction with register set to false, mirroring the
			// install-time registration.
			UninstallActionHandler.Add(new RegisterComServerAction(installContext, ServerDefinitionFileUri, register: false), ActionImportance.Normal);
			ActivateFeaturesActionHandler.Add(new CopyScriptsAction(installContext));
			ActivateFeaturesActionHandler.Add(new ActivateLicensedFeaturesAction(installContext, SubSystem.FtB));
			ActivateFeaturesActionHandler.Add(new TssScriptPackageAction(installContext, ServerDefinitionFileUri, SubSystem.FtB, GetImpScriptPackagePath(installContext)));
			// This DatabaseAction gets the country-dependent package path, unlike the upgrade-time
			// DatabaseAction registered earlier, which gets none.
			ActivateFeaturesActionHandler.Add(new DatabaseAction(installContext, ServerDefinitionFileUri, GetDatabasePackagePath(installContext)), ActionImportance.Important);
			PostActivateFeaturesActionHandler.Add(new OperationalWsAction(installContext, SubSystem.FtB));
		}

		protected override ServerRole GetDefaultServerRole()
		{
			return ServerRole.Status | ServerRole.Web | ServerRole.Integration | ServerRole.Batch;
		}

		/// <summary>
		/// Returns validator results for every configured domain name, followed by the install
		/// handler's results. With no domains and no failing actions it returns an empty list.
		/// </summary>
		public IEnumerable<ParameterItem> VerifyDependencies()
		{
			List<ParameterItem> list = new List<ParameterItem>();
			FtbDependencyValidator ftbDependencyValidator = new FtbDependencyValidator(base.InstallContext);
			list.AddRange(ftbDependencyValidator.CheckParameters(base.InstallationParameters.DomainNames));
			list.AddRange(InstallActionHandler.VerifyDependencies());
			return list;
		}

		/// <summary>
		/// A new one-element array is built on each access, so callers cannot alter a shared
		/// instance.
		/// </summary>
		protected override string[] TsbFilterPrefix => new string[1] { "FtB." };

		protected override string TsbFilterKey => "FtBTsbFilter";

		/// <summary>
		/// Holds the single FTB_IMP folder under the server directory, handed to
		/// CountrySpecificFilesAction.
		/// </summary>
		private string[] CountrySpecificDirectories => new string[1] { Path.Combine(base.InstallContext.ServerDirectory, "FTB_IMP") };

		/// <summary>
		/// Builds ini files only for domains enabled for FtB on the current server, and returns an
		/// empty list when none qualify.
		/// </summary>
		private List<SystemIniFile> GetSystemIniFiles()
		{
			List<SystemIniFile> list = new List<SystemIniFile>();
			foreach (string domainName in base.InstallationParameters.DomainNames)
			{
				if (base.InstallationParameters.IsEnabledDomain(domainName, SubSystem.FtB, InstallationParametersUtil.GetThisServer(base.InstallationParameters)))
				{
					License licenseForDomain = base.InstallContext.GetLicenseForDomain(domainName);
					// Sections are added in the order Databas, Generellt, General, then the log
					// section naming EKOSRV.LOG.
					SystemIniFile systemDomainIniFile = GetSystemDomainIniFile(domainName, SubSystem.FtB);
					AddDatabasSection(systemDomainIniFile, domainName);
					AddGenerelltSection(systemDomainIniFile, licenseForDomain);
					AddGeneralSection(systemDomainIniFile);
					AddLogSection(systemDomainIniFile, "EKOSRV.LOG");
					list.Add(systemDomainIniFile);
				}
			}
			return list;
		}

		private void AddDatabasSection(SystemIniFile systemIniFile, string domain)
		{
			systemIniFile.AddObject("Databas", "SQLBIBLIOTEK", "RC0B");
			systemIniFile.AddObject("Databas", "STORLEK", "600");
			systemIniFile.AddObject("Databas", "INDEXPROCENT", "40");
			systemIniFile.AddObject("Databas", "GRANT", "ALL");
			systemIniFile.AddObject("Databas", "OWNERROLES", "db_ddladmin");
			systemIniFile.AddObject("Databas", "ROLE", "EKOROANV");
			systemIniFile.AddObject("Databas", "ProdInfo", "rc0p0ver");
			// The database type is compared to "Oracle" ignoring case, with "SqlServer" passed as
			// the fallback value. Any other value, including a misspelled one, takes the SQL
			// Server branch.
			if (InstallationParametersUtil.GetWithDomainAndGlobalFallback(base.InstallationParameters, domain, SubSystem.FtB, "DatabaseType", "SqlServer").Equals("Oracle", System.StringComparison.CurrentCultureIgnoreCase))
			{
				// BRYGGA is "FTB_ORA" followed by the domain string produced by
				// GetTssDomainUppercaseWithAtCharacter.
				systemIniFile.AddObject("Databas", "BRYGGA", "FTB_ORA" + GetTssDomainUppercaseWithAtCharacter(domain));
				systemIniFile.AddObject("Databas", "", "");
			}
			else
			{
				// The SQL branch adds a CLI_MAXPROC entry in a separate SQLServer section, which
				// the Oracle branch does not have.
				systemIniFile.AddObject("Databas", "BRYGGA", "FTB_SQL" + GetTssDomainUppercaseWithAtCharacter(domain));
				systemIniFile.AddObject("SQLServer", "CLI_MAXPROC", "300");
			}
		}

		private void AddGenerelltSection(SystemIniFile systemIniFile, License license)
		{
			// LAND comes from the license found for the domain in GetSystemIniFiles.
			systemIniFile.AddObject("Generellt", "LAND", license.Land);
		}

		private void AddGeneralSection(SystemIniFile systemIniFile)
		{
			systemIniFile.AddObject("General", "SegSize", "255");
			systemIniFile.AddObject("General", "Encode", "1");
			systemIniFile.AddObject("General", "Doc_Port", "EKO_DOCPORT");
			systemIniFile.AddObject("General", "TableName", "RC1PDATA");
			systemIniFile.AddObject("General", "System", "Eko");
		}

		/// <summary>
		/// The country is compared to "se" with a case-sensitive String.Equals, so "SE" falls back
		/// to the generic name. For "se" the file name is "WE.FtB", then the FirstLetterToUpper
		/// form of the country, then ".Database.zip".
		/// </summary>
		private static string GetDatabasePackagePath(IInstallContext installContext)
		{
			if (installContext.GetCountry().Equals("se"))
			{
				string str = installContext.GetCountry().FirstLetterToUpper();
				return Path.Combine(installContext.InstallationDirectories.DatabasePackagesDirectory, "WE.FtB" + str + ".Database.zip");
			}
			return Path.Combine(installContext.InstallationDirectories.DatabasePackagesDirectory, "WE.FtB.Database.zip");
		}

		/// <summary>
		/// Follows the same "se" rule as GetDatabasePackagePath, but uses the ImpScript packages
		/// directory and a ".TssScript.zip" suffix.
		/// </summary>
		private static string GetImpScriptPackagePath(IInstallContext installContext)
		{
			if (installContext.GetCountry().Equals("se"))
			{
				string str = installContext.GetCountry().FirstLetterToUpper();
				return Path.Combine(installContext.InstallationDirectories.ImpScriptPackagesDirectory, "WE.FtB" + str + ".TssScript.zip");
			}
			return Path.Combine(installContext.InstallationDirectories.ImpScriptPackagesDirectory, "WE.FtB.TssScript.zip");
		}

		/// <summary>
		/// For "se", the transformed country code is inserted after the first three characters.
		/// "FTBServer" becomes "FTB" plus that code plus "Server". Other countries get zipPart
		/// unchanged.
		/// </summary>
		protected static string GetZipPart(IInstallContext installContext, string zipPart)
		{
			string country = installContext.GetCountry();
			if (!country.Equals("se"))
			{
				return zipPart;
			}
			// zipPart must have at least three characters, otherwise Substring throws
			// ArgumentOutOfRangeException. Both callers pass longer names.
			return zipPart.Substring(0, 3) + country.FirstLetterToUpper() + zipPart.Substring(3);
		}
	}
}
