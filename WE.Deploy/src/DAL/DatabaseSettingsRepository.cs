/*
 * Stores the connection settings of one database in a domain's configuration, under keys such as
 * Common.Databases.<identifier>.Source, Name, Schema, and the user names and passwords. Reads turn
 * these keys into DatabaseSettings and DatabaseConfiguration objects, decrypting the passwords.
 * GenerateDatabaseSettingsForCreationOfDatabase fills each missing value with a derived name or a
 * random password. SetDatabaseSettings writes the values back with passwords encrypted; if the
 * write throws, it imports the key schema into the system domain and tries once more.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.Common.Security;
using WE.Deploy.Entities;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace WE.Deploy.DAL;

public class DatabaseSettingsRepository : IDatabaseSettingsRepository
{
  public const string DefaultDatabasePrefix = "HWE";

  private readonly IConfigurationManager _configurationManager;
  private readonly ICommandProcessor _commandProcessor;

  private const string MetaRoot = "Common.Databases.";
  /// <summary>
  /// MetaRoot plus the identifier, e.g. Common.Databases.Core; every setting key sits below it.
  /// </summary>
  private readonly string _metaKey;

  private readonly string _databaseIdentifier;
  private readonly string _domain;
  private readonly string _prefix;
  /// <summary>
  /// Set in the constructor from the identifier. It switches database naming to the SecurityDomain
  /// setting and user names to the _inst and _app suffixes.
  /// </summary>
  private readonly bool _isClassicDatabase;

  public enum DatabaseUserType
  {
    Unknown,
    Application,
    Installation
  }

  /// <summary>
  /// Pipe-separated import lines for the wildcard keys, consumed by CreateMetaSchema.
  /// </summary>
  private const string MetaSchema =
    @"
            AddMetaKey|Common.Databases.*|Node|Internal|Global|1
            AddMetaKey|Common.Databases.*.Source|String|Internal|Global|3
            AddMetaKey|Common.Databases.*.Name|String|Internal|Global|3
            AddMetaKey|Common.Databases.*.Schema|String|Internal|Global|3
            AddMetaKey|Common.Databases.*.InstallationUser|String|Internal|Global|3
            AddMetaKey|Common.Databases.*.InstallationPassword|String|Internal|Global|3
            AddMetaKey|Common.Databases.*.ApplicationUser|String|Internal|Global|3
            AddMetaKey|Common.Databases.*.ApplicationPassword|String|Internal|Global|3";

  /// <summary>
  /// {0} is replaced by the identifier; these lines are added only for a specific domain.
  /// </summary>
  private const string SystemValuesForDomainDatabase =
    @"
            AddSystemValue|Hidden|*-*|Common.Databases.{0}.Source|
            AddSystemValue|Hidden|*-*|Common.Databases.{0}.Name|
            AddSystemValue|Hidden|*-*|Common.Databases.{0}.Schema|
            AddSystemValue|Hidden|*-*|Common.Databases.{0}.InstallationUser|
            AddSystemValue|Hidden|*-*|Common.Databases.{0}.InstallationPassword|
            AddSystemValue|Hidden|*-*|Common.Databases.{0}.ApplicationUser|
            AddSystemValue|Hidden|*-*|Common.Databases.{0}.ApplicationPassword|";

  public string DatabaseIdentifier => _databaseIdentifier;

  public static DatabaseSettingsRepository Create(string databaseIdentifier, string domain)
  {
    return Create(databaseIdentifier, domain, DefaultDatabasePrefix);
  }

  public static DatabaseSettingsRepository Create(string databaseIdentifier, string domain, string prefix)
  {
    return new DatabaseSettingsRepository(databaseIdentifier, domain, ConfigurationManager.Instance,
      new CommandProcessor(new PRIVITIA.Welfare.Common.ExecutionContext()), prefix);
  }

  public DatabaseSettingsRepository(string databaseIdentifier, string domain,
    IConfigurationManager configurationManager, ICommandProcessor commandProcessor)
    : this(databaseIdentifier, domain, configurationManager, commandProcessor, DefaultDatabasePrefix)
  {
  }

  public DatabaseSettingsRepository(string databaseIdentifier, string domain, IConfigurationManager configurationManager, ICommandProcessor commandProcessor, string prefix)
  {
    _isClassicDatabase = DatabaseInstallContext.IsClassicIdentifier(databaseIdentifier);

    _databaseIdentifier = databaseIdentifier;
    _domain = domain;
    _prefix = prefix;
    _configurationManager = configurationManager;
    _commandProcessor = commandProcessor;
    _metaKey = MetaRoot + databaseIdentifier;
  }

  public bool Exists()
  {
    IConfigurationReader configurationReader = _configurationManager.GetDomainReader(_domain);

    // Tests only the node key, not whether any child value is set.
    return configurationReader.ContainsKey(_metaKey);
  }

  public DatabaseSettings GetDatabaseSettings()
  {
    IConfigurationReader2 configurationReader = _configurationManager.GetDomainReader(_domain);

    configurationReader.TryGetString($"{_metaKey}.Source", out string source);
    configurationReader.TryGetString($"{_metaKey}.Name", out string name);
    configurationReader.TryGetString($"{_metaKey}.Schema", out string schema);
    configurationReader.TryGetString($"{_metaKey}.InstallationUser", out string installationUser);
    configurationReader.TryGetString($"{_metaKey}.InstallationPassword", out string installationPassword);
    configurationReader.TryGetString($"{_metaKey}.ApplicationUser", out string applicationUser);
    configurationReader.TryGetString($"{_metaKey}.ApplicationPassword", out string applicationPassword);

    return new DatabaseSettings
    {
      Source = source,
      Name = name,
      Schema = schema,
      InstallationUser = installationUser,
      InstallationPassword = TitanDecrypt(installationPassword),
      ApplicationUser = applicationUser,
      ApplicationPassword = TitanDecrypt(applicationPassword)
    };
  }

  public DatabaseConfiguration GetDatabaseConfiguration(DatabaseUserType databaseUserType)
  {
    switch (databaseUserType)
    {
      case DatabaseUserType.Unknown:
        throw new ArgumentException($"DatabaseUserType {databaseUserType} is not supported!");
      case DatabaseUserType.Application:
        return GetApplicationDatabaseConfiguration();
      // Installation, and any undefined enum value, get installation credentials.
      default:
        return GetInstallationDatabaseConfiguration();
    }
  }

  public DatabaseConfiguration GetInstallationDatabaseConfiguration()
  {
    DatabaseSettings databaseSettings = GetDatabaseSettings();

    return new DatabaseConfiguration
    {
      DataSource = databaseSettings.Source,
      InitialCatalog = databaseSettings.Name,
      UserId = databaseSettings.InstallationUser,
      UserPassword = databaseSettings.InstallationPassword,
      Name = databaseSettings.Name,
      TableOwner = databaseSettings.Schema,
      DatabaseProvider = DatabaseProvider.SqlServer
    };
  }

  public DatabaseConfiguration GetApplicationDatabaseConfiguration()
  {
    DatabaseSettings databaseSettings = GetDatabaseSettings();

    return new DatabaseConfiguration
    {
      DataSource = databaseSettings.Source,
      InitialCatalog = databaseSettings.Name,
      UserId = databaseSettings.ApplicationUser,
      UserPassword = databaseSettings.ApplicationPassword,
      Name = databaseSettings.Name,
      TableOwner = databaseSettings.Schema,
      DatabaseProvider = DatabaseProvider.SqlServer
    };
  }

  public DatabaseSettings GenerateDatabaseSettingsForCreationOfDatabase(string source, string? schema = null)
  {
    DatabaseSettings databaseSettings = GetDatabaseSettings();

    // Stored values win and only null fields are filled, so calling this again returns the same
    // names and any stored passwords. Schema falls back to the argument, then to dbo.
    databaseSettings.Source = databaseSettings.Source ?? source;
    databaseSettings.Name = databaseSettings.Name ?? GetDatabaseName();
    databaseSettings.Schema = databaseSettings.Schema ?? schema ?? "dbo";
    databaseSettings.InstallationUser = databaseSettings.InstallationUser ?? GetInstallationUser();
    databaseSettings.InstallationPassword = databaseSettings.InstallationPassword ?? GeneratePassword();
    databaseSettings.ApplicationUser = databaseSettings.ApplicationUser ?? GetApplicationUser();
    databaseSettings.ApplicationPassword = databaseSettings.ApplicationPassword ?? GeneratePassword();

    return databaseSettings;
  }

  public void SetDatabaseSettings(DatabaseSettings databaseSettings)
  {
    try
    {
      SaveMetaValues(databaseSettings);
    }
    catch (Exception)
    {
      // Any exception is treated as a missing key schema: the schema is imported and the save is
      // retried once, and a second failure propagates.
      CreateMetaSchema();
      SaveMetaValues(databaseSettings);
    }
  }

  private string GetDatabaseName()
  {
    // A non-empty prefix is joined with an underscore. Prefix HWE, domain North Region and
    // identifier Core give HWE_North_Region_Core; domain * gives HWE_Core.
    string prefix = string.IsNullOrEmpty(_prefix) ? string.Empty : $"{_prefix}_";

    if (_isClassicDatabase)
    {
      // Classic databases use the domain's SecurityDomain setting in place of the domain name when
      // that setting is set.
      string tssDomain = GetTssDomain(_domain);

      return _domain.Equals("*")
        ? $"{prefix}{_databaseIdentifier}"
        : $"{prefix}{tssDomain.Replace(' ', '_')}_{_databaseIdentifier}";
    }

    return _domain.Equals("*")
      ? $"{prefix}{_databaseIdentifier}"
      : $"{prefix}{_domain.Replace(' ', '_')}_{_databaseIdentifier}";
  }

  private string GetTssDomain(string domain)
  {
    // Classic database doesn't know domain name by B-prosessi_domain. Read SecurityDomain setting and use it as a database suffix
    IConfigurationReader tssDomainConfigReader = _configurationManager.GetDomainReader(domain);

    // A blank or missing setting falls back to the domain name itself.
    return tssDomainConfigReader.TryGetString("PCC.Ciceron.SecurityDomain", out string? securityDomain) && !string.IsNullOrWhiteSpace(securityDomain)
      ? securityDomain
      : domain;
  }

  private string GetInstallationUser()
  {
    string databaseName = GetDatabaseName();

    if (_isClassicDatabase)
    {
      // For example, HWE_Core_inst for classic databases, otherwise HWE_Core_installation.
      return $"{databaseName}_inst";
    }

    return $"{databaseName}_installation";
  }

  private string GetApplicationUser()
  {
    string databaseName = GetDatabaseName();

    if (_isClassicDatabase)
    {
      return $"{databaseName}_app";
    }

    return $"{databaseName}_application";
  }

  private static string GeneratePassword()
  {
    const int passwordLength = 15;
    char[] password = new char[passwordLength];
    // 65 characters, none of them a quote.
    const string validChars = @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_,.";

    byte[] rand = new byte[passwordLength];
    using var rng = RandomNumberGenerator.Create();
    rng.GetBytes(rand);

    for (int i = 0; i < passwordLength; i++)
    {
      // Each random byte picks a character by its remainder, e.g. byte 200 gives 200 % 65 = 5,
      // which is F.
      password[i] = validChars[rand[i] % validChars.Length];
    }
        
    return new string(password);
  }

  public void CreateMetaSchema()
  {
    string schema;
    
    // The global domain * gets only the key declarations; any other domain also gets system values
    // for this identifier.
    if (_domain.Equals("*"))
    {
      schema = MetaSchema;
    }
    else
    {
      string systemValuesForDomainDatabase = string.Format(SystemValuesForDomainDatabase, _databaseIdentifier);
      schema = MetaSchema + Environment.NewLine + systemValuesForDomainDatabase;
    }

    _commandProcessor.Import(ConfigurationManager.SystemDomainId, new StringReader(schema), true);
  }

  private void SaveMetaValues(DatabaseSettings databaseSettings)
  {
    IConfigurationWriter configurationWriter = _configurationManager.GetWriter(_domain);

    // Source, Name and Schema are always written. User names and passwords are skipped when blank,
    // so a blank value leaves any stored one untouched.
    configurationWriter.AddValue("*-*", State.System, $"{_metaKey}.Source", databaseSettings.Source);
    configurationWriter.AddValue("*-*", State.System, $"{_metaKey}.Name", databaseSettings.Name);
    configurationWriter.AddValue("*-*", State.System, $"{_metaKey}.Schema", databaseSettings.Schema);

    AddValueIfValueNotNullOrWhiteSpace(configurationWriter, $"{_metaKey}.InstallationUser", databaseSettings.InstallationUser);
    AddValueIfValueNotNullOrWhiteSpace(configurationWriter, $"{_metaKey}.InstallationPassword", TitanEncrypt(databaseSettings.InstallationPassword));
    AddValueIfValueNotNullOrWhiteSpace(configurationWriter, $"{_metaKey}.ApplicationUser", databaseSettings.ApplicationUser);
    AddValueIfValueNotNullOrWhiteSpace(configurationWriter, $"{_metaKey}.ApplicationPassword", TitanEncrypt(databaseSettings.ApplicationPassword));

    // No value is committed until Flush.
    configurationWriter.Flush();
  }

  private void AddValueIfValueNotNullOrWhiteSpace(IConfigurationWriter writer, string metaKey, string? value)
  {
    if (!string.IsNullOrWhiteSpace(value))
    {
      writer.AddValue("*-*", State.System, metaKey, value);
    }
  }

  private static string? TitanEncrypt(string? value)
  {
    // Blank input gives null, which SaveMetaValues then skips writing.
    if (string.IsNullOrWhiteSpace(value))
    {
      return null;
    }

    TitanCryptString titanCrypt = new TitanCryptString();

    titanCrypt.Encrypt(value);

    return titanCrypt.ToString()!;
  }

  private static string? TitanDecrypt(string? value)
  {
    if (string.IsNullOrWhiteSpace(value))
    {
      return null;
    }

    TitanCryptString titanCrypt = new TitanCryptString();

    titanCrypt.Decrypt(value);

    return titanCrypt.ToString();
  }
}
