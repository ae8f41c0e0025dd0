/*
 * Collects everything one database install run needs: the settings repository and its
 * configuration, optional package information, stream encoding, schema, role lists, and the script
 * and table names used by classic identifiers. Create fills in defaults, reads
 * PackageInformation.xml and the StreamEncoding variable, then calls the constructor. The
 * database, connection and license are built lazily and reused after that.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Data;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Data.Sql;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WE.Deploy.Actions;
using WE.Deploy.DAL;
using WE.Deploy.Interfaces;

namespace WE.Deploy.Entities
{
	public class DatabaseInstallContext : IDatabaseInstallContext
	{
		public const string ClassicEducationDatabaseIdentifier = "KJ1";
		public const string ClassicFamilyCareDatabaseIdentifier = "LD0";
		public const string ClassicFtbDatabaseIdentifier = "EKO";
		public const string ClassicElderlyCareDatabaseIdentifier = "KQ0";
		public const string ClassicKirDatabaseIdentifier = "KI0";
		public const string ClassicAsukasDatabaseIdentifier = "KIF";
		public const string ClassicElderlyCareIntegrationDatabaseIdentifier = "CSI";

		public string DatabaseIdentifier { get; set; }
		public DeployContext DeployContext { get; set; }
		public IConfigurationDomain Domain { get; set; }
		public IScriptFileRepository Scripts { get; set; }
		public IDatabaseSettingsRepository SettingsRepository { get; set; }
		public IPackageInformation PackageInformation { get; set; }
		public DatabaseConfiguration Configuration { get; set; }
		public String PackageRootPath { get; set; }
		public int DataSelection { get; set; }
		public string NewInstallationScript { get; set; }
		public string DefaultScriptDirectory { get; set; }
		public string ProductVersionTable { get; set; }
		public Encoding StreamEncoding { get; set; }
		public string SubSystem { get; set; }
		public string CurrentDirectory { get; set; }
		public bool CreateV0Views { get; set; }
		public List<string> LasRoles { get; set; }
		public List<string> AnvRoles { get; set; }

		public string DatabaseSchema { get; set; }

		private Database _database;

		public static DatabaseInstallContext Create(DeployContext context, IisAppConfig config, IScriptFileRepository scripts, 
			IConfigurationDomain domain, string scriptPath, IDatabaseSettingsRepository databaseSettingsRepository = null)
		{
			// Classic identifiers use the overload that takes an extra empty-string argument.
			if (databaseSettingsRepository == null)
			{
				databaseSettingsRepository = IsClassicIdentifier(config.DatabaseIdentifier)
					? DatabaseSettingsRepository.Create(config.DatabaseIdentifier, domain.DomainId, String.Empty)
					: DatabaseSettingsRepository.Create(config.DatabaseIdentifier, domain.DomainId);
			}
			IPackageInformation packageInfo = null;
			var packageInfoPath = Path.Combine(scriptPath, "PackageInformation.xml");
			var encoding = Encoding.Default;
			if (context.EnvironmentConfigRepository.HaveVariable("StreamEncoding"))
			{
				// The variable is parsed as a numeric code page, and a non-numeric value throws.
				encoding = Encoding.GetEncoding(int.Parse(context.EnvironmentConfigRepository.GetVariable("StreamEncoding")));
			}
			// Without PackageInformation.xml the package information stays null, and the License
			// getter then fails if it has to build its own LicenseAction.
			if (File.Exists(packageInfoPath))
			{
				using (var stream = File.OpenRead(packageInfoPath))
				{
					packageInfo = new PackageInformation(stream);
				}
			}
			return new DatabaseInstallContext(config.DatabaseIdentifier, context, domain, databaseSettingsRepository, scripts, packageInfo, config, encoding);
		}

		public static bool IsClassicIdentifier(string datbaseIdentifier)
		{
			// This is a substring test on the joined string, so a piece such as "J1K" or an empty
			// string also counts as classic, and then matches no case in CreateClassicSettings.
			const string all = ClassicEducationDatabaseIdentifier + ClassicElderlyCareDatabaseIdentifier + ClassicFamilyCareDatabaseIdentifier + ClassicFtbDatabaseIdentifier + ClassicKirDatabaseIdentifier + ClassicAsukasDatabaseIdentifier + ClassicElderlyCareIntegrationDatabaseIdentifier;
			return all.Contains(datbaseIdentifier);
		}

		public DatabaseInstallContext(string databaseIdentifier, DeployContext deployContext, IConfigurationDomain domain, IDatabaseSettingsRepository repo, 
			IScriptFileRepository scripts, IPackageInformation packageInformation, IisAppConfig config, Encoding streamEncoding)
		{
			DatabaseIdentifier = databaseIdentifier;
			DeployContext = deployContext;
			Domain = domain;
			SettingsRepository = repo;
			Configuration = repo.GetInstallationDatabaseConfiguration();
			Scripts = scripts;
			PackageRootPath = scripts.RootPath;
			PackageInformation = packageInformation;
			StreamEncoding = streamEncoding;
			SkipTemporalTables = deployContext.SkipTemporalTables;
			// Schema precedence: the configuration's TableOwner, then the app config's schema,
			// then "dbo".
			if (Configuration != null && !String.IsNullOrEmpty(Configuration.TableOwner))
			{
				DatabaseSchema = Configuration.TableOwner;
			}
			else if (config != null)
			{
				DatabaseSchema = config.DatabaseSchema;
			}
			else
			{
				DatabaseSchema = "dbo";
			}

			if (IsClassic)
			{
				// This must run before the next line, because CurrentDirectory copies
				// DefaultScriptDirectory. For non-classic identifiers both stay null.
				CreateClassicSettings();
			}
			CurrentDirectory = DefaultScriptDirectory;

			if (config != null)
			{
				// The role lists take names from both the application and installation role lists
				// that end in ANV or LAS, ignoring case. Names starting with "db_" (matched
				// case-sensitively) are left out, and duplicates are removed with exact-case
				// comparison.
				AnvRoles = config.DatabaseApplicationUserRoles
					.Where(x => x.EndsWith("ANV", StringComparison.InvariantCultureIgnoreCase) && !x.StartsWith("db_")).ToList();
				AnvRoles.AddRange(config.DatabaseInstallationUserRoles
					.Where(x => x.EndsWith("ANV", StringComparison.InvariantCultureIgnoreCase) && !x.StartsWith("db_")));
				AnvRoles = AnvRoles.Distinct().ToList();

				LasRoles = config.DatabaseApplicationUserRoles
					.Where(x => x.EndsWith("LAS", StringComparison.InvariantCultureIgnoreCase) && !x.StartsWith("db_")).ToList();
				LasRoles.AddRange(config.DatabaseInstallationUserRoles
					.Where(x => x.EndsWith("LAS", StringComparison.InvariantCultureIgnoreCase) && !x.StartsWith("db_")));
				LasRoles = LasRoles.Distinct().ToList();
			}
			else
			{
				AnvRoles = new List<string>();
				LasRoles = new List<string>();
			}
		}

		private void CreateClassicSettings()
		{
			// Identifiers with no matching case leave the script, table, directory and subsystem
			// names unset.
			switch (DatabaseIdentifier)
			{
				case ClassicEducationDatabaseIdentifier:
					NewInstallationScript = "kj1finst.prm";
					ProductVersionTable = "kj1p0pro";
					DefaultScriptDirectory = "kj1b";
					SubSystem = "bou";
					break;

				case ClassicElderlyCareDatabaseIdentifier:
					NewInstallationScript = "kq0finst.prm";
					ProductVersionTable = "kq0p0prv";
					DefaultScriptDirectory = "kq0b";
					SubSystem = "voo";
					CreateV0Views = true;
					break;

				case ClassicFamilyCareDatabaseIdentifier:
					NewInstallationScript = "ld0finst.prm";
					ProductVersionTable = "ld0p0pro";
					DefaultScriptDirectory = "ld0b";
					SubSystem = "ifo";
					break;

				case ClassicFtbDatabaseIdentifier:
					NewInstallationScript = "ftbfinst.prm";
					ProductVersionTable = "rc0p0ver";
					DefaultScriptDirectory = "rc0b";
					SubSystem = "ftb";
					break;

				case ClassicKirDatabaseIdentifier:
					NewInstallationScript = "ki0finst.prm";
					ProductVersionTable = "ki0p0pro";
					DefaultScriptDirectory = "ki0b";
					SubSystem = "kir";
					CreateV0Views = true;
					break;

				case ClassicAsukasDatabaseIdentifier:
					NewInstallationScript = "kiffinst.prm";
					ProductVersionTable = "kifp0pro";
					DefaultScriptDirectory = "kifb";
					SubSystem = "kar";
					CreateV0Views = true;
					break;

				case ClassicElderlyCareIntegrationDatabaseIdentifier:
					NewInstallationScript = "CSIIntegrationsmodulInstall.prm";
					ProductVersionTable = "csip0pro";
					DefaultScriptDirectory = "csib";
					SubSystem = "csi";
					break;
			}
		}

		public Database Database
		{
			get
			{
				if (_database != null) { return _database; }
				// Created once on first use. Configuration must be non-null here.
				_database = new SqlDatabase(Configuration.ConnectionString, Configuration);
				return _database;
			}
		}

		public bool IsClassic { get { return IsClassicIdentifier(DatabaseIdentifier); } }

		public Connection Connection { get; private set; }

		public Connection OpenConnection()
		{
			// Each call replaces Connection with a new open connection; this code does not close
			// the previous one.
			Connection = Database.CreateConnection();
			Connection.Open();
			return Connection;
		}

		public string GetFilePath(string fileName)
		{
			// Reading License.Country may trigger the lazy license load.
			return Scripts.GetFilePath(License.Country, CurrentDirectory, fileName);
		}

		private ILicenseFile _licenseFile;

		public bool SkipTemporalTables { get; set; }

		public ILicenseFile License
		{
			get
			{
				if (_licenseFile != null) { return _licenseFile; }

				// When the environment has no LicenseAction, one is built from the package's main
				// level, so PackageInformation must be non-null. The result is cached, and the
				// setter can preset it.
				if (DeployContext.EnvironmentConfigRepository.LicenseAction == null)
				{
					// In some cases license is read before main install bits or external bits are updated
					// Because of that hardcode url is used insted of value from installation options
					// ServiceBaseUrl
					var licenseAction = new LicenseAction(DeployContext.ConfigurationManager, PackageInformation.MainLevel, DeployContext.EnvironmentConfigRepository.LicensePackageUri, StreamEncoding, "https://licensing.example/WE.License.Web");
					_licenseFile = licenseAction.GetLicenseForDomain(Domain.DomainId);
				}
				else
				{
					_licenseFile = DeployContext.EnvironmentConfigRepository.LicenseAction.GetLicenseForDomain(Domain.DomainId);
				}

				return _licenseFile;

			}
			set { _licenseFile = value; }
		}
	}
}
