/*
 * Administers SQL Server: it creates, renames and drops databases and creates logins, users,
 * schemas and role memberships. Server-level statements go through the master connection.
 * Statements inside one database use an application connection, which is either passed in or built
 * lazily by EnsureDatabaseConnection from the master connection string. The engine edition is read
 * once and cached, and it selects the CREATE DATABASE, CREATE LOGIN and DROP DATABASE syntax.
 * Identifiers are embedded through QuoteName, literals through QuoteLiteral, and lookups by name
 * use parameters.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common;
using WE.Deploy.Entities;

namespace WE.Deploy.DAL;

public class DatabaseRepository : IDatabaseRepository
{
  /// <summary>
  /// The values match SERVERPROPERTY('EngineEdition'), so Engine can compare the raw number against
  /// the casts.
  /// </summary>
  private enum DatabaseEngine
  {
    MsSql = 0,
    AzureSql = 5,
    AzureSqlmi = 8,
  }

  private readonly IDatabaseConnection _masterDatabaseConnection;
  private IDatabaseConnection? _applicationDatabaseConnection;
  private readonly string _source;
  /// <summary>
  /// Null until Engine first queries the server, then cached for the object's lifetime.
  /// </summary>
  private DatabaseEngine? _databaseEngine;

  public DatabaseRepository(IDatabaseConnection masterDatabaseConnection)
  {
    _masterDatabaseConnection = masterDatabaseConnection;
    _source = _masterDatabaseConnection.GetSource();
  }

  public DatabaseRepository(IDatabaseConnection masterDatabaseConnection, IDatabaseConnection applicationDatabaseConnection)
  {
    _masterDatabaseConnection = masterDatabaseConnection;
    _source = masterDatabaseConnection.GetSource();
    _applicationDatabaseConnection = applicationDatabaseConnection;
  }

  public string GetSource()
  {
    return _source;
  }

  public bool CheckIfDatabaseExists(string database)
  {
    Dictionary<string, string> parameters = new Dictionary<string, string> { { "Name", database } };

    // COUNT(*) comes back as an int, which the cast relies on.
    return (int)_masterDatabaseConnection.ExecuteScalar("SELECT COUNT(*) FROM SYSDATABASES WHERE NAME = @Name", parameters) > 0;
  }

  public void CreateDatabase(string database, DbSettings? dbSettings = null)
  {
    if (Engine() == DatabaseRepository.DatabaseEngine.AzureSql)
    {
      // The Azure SQL path uses the basic edition and adds MAXSIZE only when settings are given.
      // For example, MaxSizeMb 2048 gives CREATE DATABASE [App](EDITION = 'basic',MAXSIZE =
      // 2048MB). The collation is set by a second statement after creation.
      StringBuilder sql = new StringBuilder($"CREATE DATABASE {QuoteName(database)}(EDITION = 'basic'");

      if (dbSettings != null)
      {
        sql.Append(string.Format(",MAXSIZE = {0}MB", dbSettings.MaxSizeMb));
      }

      sql.Append(")");

      _masterDatabaseConnection.ExecuteNonQuery(sql.ToString());

      string alterSql = $"ALTER DATABASE {QuoteName(database)} COLLATE Finnish_Swedish_CI_AS";

      _masterDatabaseConnection.ExecuteNonQuery(alterSql);
    }
    else if (Engine() == DatabaseRepository.DatabaseEngine.AzureSqlmi)
    {
      _masterDatabaseConnection.ExecuteNonQuery($"CREATE DATABASE {QuoteName(database)}");
    }
    else
    {
      // File names are built under the instance default data and log folders, e.g. D:\Data plus
      // App.mdf. They are used only when dbSettings supplies sizes; otherwise CREATE DATABASE
      // names no files.
      GetMssqlDefaultPaths(out string filename, out string logFilename);

      filename = Path.Combine(filename, $"{database}.mdf");
      logFilename = Path.Combine(logFilename, $"{database}_log.ldf");

      string sql = $"CREATE DATABASE {QuoteName(database)}";

      if (dbSettings != null)
      {
        sql = $"{sql} " +
              $"ON " +
              $"( NAME = '{QuoteLiteral(database)}', FILENAME = '{QuoteLiteral(filename)}', " +
              (string.Format("SIZE = {0}MB, ", dbSettings.SizeMb) +
              string.Format("MAXSIZE={0}MB, ", dbSettings.MaxSizeMb) +
              string.Format("FILEGROWTH={0}MB ) ", dbSettings.GrowthMb)) +
              $"LOG ON ( NAME = '{QuoteLiteral(database)}_log', FILENAME = '{QuoteLiteral(logFilename)}', " +
              (string.Format("SIZE = {0}MB, ", dbSettings.LogSizeMb) +
              string.Format("MAXSIZE={0}MB, ", dbSettings.LogMaxSizeMb) +
              string.Format("FILEGROWTH={0}MB )", dbSettings.LogGrowthMb));
      }

      _masterDatabaseConnection.ExecuteNonQuery(sql);
    }
  }

  private void GetMssqlDefaultPaths(out string filename, out string logFilename)
  {
    Dictionary<string, object>[] dbDefaultPaths = _masterDatabaseConnection.ExecuteReader(
      "SELECT \r\nSERVERPROPERTY('InstanceDefaultDataPath') AS InstanceDefaultDataPath,\r\nSERVERPROPERTY('InstanceDefaultLogPath') AS InstanceDefaultLogPath", new Dictionary<string, string>()).ToArray();
    // With no row, both paths stay empty, so Path.Combine yields bare file names.
    if (dbDefaultPaths.Length == 0)
    {
      filename = string.Empty;
      logFilename = string.Empty;
      return;
    }
    filename = (string)dbDefaultPaths[0]["InstanceDefaultDataPath"];
    logFilename = (string)dbDefaultPaths[0]["InstanceDefaultLogPath"];
  }

  public int GetTableCount(string database)
  {
    EnsureDatabaseConnection(database);

    string sql = $"SELECT Count(*) FROM {QuoteName(database)}.INFORMATION_SCHEMA.Tables";

    return (int)_applicationDatabaseConnection!.ExecuteScalar(sql, new Dictionary<string, string>());
  }

  public void RemoveDatabase(string database)
  {
    string sql = $"DROP DATABASE {QuoteName(database)}";

    _masterDatabaseConnection.ExecuteNonQuery(sql);
  }

  public void RenameDatabase(string oldDatabaseName, string newDatabaseName)
  {
    string sql = $"ALTER DATABASE {QuoteName(oldDatabaseName)} MODIFY NAME = {QuoteName(newDatabaseName)}";

    _masterDatabaseConnection.ExecuteNonQuery(sql);
  }

  public bool CheckIfUserExists(string user)
  {
    Dictionary<string, string> parameters = new Dictionary<string, string> { { "Name", user } };

    // Checks server logins on the master connection, unlike UserExists, which checks users inside
    // the database.
    return (int)_masterDatabaseConnection.ExecuteScalar("SELECT COUNT(*) FROM sys.sql_logins WHERE name = @Name", parameters) > 0;
  }

  public bool UserExists(string database, string user)
  {
    EnsureDatabaseConnection(database);

    Dictionary<string, string> parameters = new Dictionary<string, string> { { "Name", user } };

    return (int)_applicationDatabaseConnection!.ExecuteScalar("SELECT COUNT(*) FROM sys.database_principals WHERE type_desc = 'SQL_USER' AND name = @Name", parameters) > 0;
  }

  public void CreateInstallationUser(string database, string user, string password, IEnumerable<string>? roles = null, string? schema = null)
  {
    // Null or empty roles get the four default roles; a supplied list replaces them entirely.
    if (roles is null || roles.Count() == 0)
    {
      roles = new List<string>()
      {
        "db_datareader",
        "db_datawriter",
        "db_ddladmin",
        "db_owner"
      };
    }

    CreateUser(database, user, password, schema);
    CreateRoles(database, user, roles.ToArray());
  }

  public void CreateApplicationUser(string database, string user, string password, IEnumerable<string>? roles = null, string? schema = null)
  {
    // Reader and writer are always granted and extra roles are appended. A duplicate does no harm,
    // because AddRole skips memberships that already exist.
    List<string> allRoles = new List<string>()
    {
      "db_datareader",
      "db_datawriter"
    };

    if (roles is not null)
    {
      allRoles.AddRange(roles);
    }

    CreateUser(database, user, password, schema);
    CreateRoles(database, user, allRoles.ToArray());
  }

  public void AddApplicationUser(string database, string user, IEnumerable<string>? roles = null, string? defaultSchema = null)
  {
    // Does nothing if the database user already exists. It creates no login, so CREATE USER FOR
    // LOGIN needs the login to exist already.
    if (!UserExists(database, user))
    {
      List<string> allRoles = new List<string>()
      {
        "db_datareader",
        "db_datawriter"
      };

      if (roles is not null)
      {
        allRoles.AddRange(roles!);
      }

      CreateDatabaseUser(database, user, defaultSchema);
      AddRoles(database, user, allRoles.ToArray());
    }
  }

  public void CreateUser(string database, string user, string password, string? defaultSchema = null)
  {
    CreateLogin(database, user, password);
    CreateDatabaseUser(database, user, defaultSchema);
  }

  private void CreateLogin(string database, string user, string password)
  {
    // Azure SQL gets the short form; other engines also turn off the password policy and set the
    // default database.
    string sql = Engine() == DatabaseRepository.DatabaseEngine.AzureSql
      ? $"CREATE LOGIN {QuoteName(user)} WITH PASSWORD = '{QuoteLiteral(password)}'"
      : $"CREATE LOGIN {QuoteName(user)} WITH PASSWORD = '{QuoteLiteral(password)}', CHECK_POLICY = OFF, DEFAULT_DATABASE = {QuoteName(database)}";

    _masterDatabaseConnection.ExecuteNonQuery(sql);
  }

  public bool CheckIfSchemaExists(string database, string schema)
  {
    EnsureDatabaseConnection(database);

    string sql = "SELECT COUNT(*) FROM sys.schemas WHERE name = @Name";
    Dictionary<string, string> parameters = new Dictionary<string, string> { { "Name", schema } };

    return (int)_applicationDatabaseConnection!.ExecuteScalar(sql, parameters) > 0;
  }

  private void CreateDatabaseUser(string database, string user, string? defaultSchema = null)
  {
    EnsureDatabaseConnection(database);

    // An existing user is re-linked to the login of the same name instead of being created again.
    string sql = $"CREATE USER {QuoteName(user)} FOR LOGIN {QuoteName(user)}";

    if (UserExists(database, user))
    {
      sql = $"ALTER USER {QuoteName(user)} WITH LOGIN = {QuoteName(user)}";
    }

    _applicationDatabaseConnection!.ExecuteNonQuery(sql);

    // Null, empty or dbo keeps the default schema. Any other schema is created if missing, owned
    // by the user, and set as the user's default.
    if (!string.IsNullOrEmpty(defaultSchema) && defaultSchema != "dbo")
    {
      if (!CheckIfSchemaExists(database, defaultSchema!))
      {
        CreateSchema(database, defaultSchema!, user);
      }

      SetDefaultSchema(database, defaultSchema!, user);
    }

    // Every user that passes through here gets SHOWPLAN.
    GrantAccess(database, user, "SHOWPLAN");
  }

  private void CreateSchema(string database, string defaultSchema, string user)
  {
    EnsureDatabaseConnection(database);

    /* Use dynamic sql here, because this automatically executes use master... statement at the start */
    string sql = $"declare @sql nvarchar(max);" +
      $"set @sql = 'CREATE SCHEMA {QuoteLiteral(QuoteName(defaultSchema))} AUTHORIZATION {QuoteLiteral(QuoteName(user))}';" +
      $"exec.dbo.sp_executesql @sql";

    _applicationDatabaseConnection!.ExecuteNonQuery(sql);
  }

  public void SetDefaultSchema(string database, string defaultSchema, string user)
  {
    EnsureDatabaseConnection(database);

    string sql = $"ALTER USER {QuoteName(user)} WITH default_schema = {QuoteName(defaultSchema)}";

    _applicationDatabaseConnection!.ExecuteNonQuery(sql);
  }

  public void GrantAccess(string database, string user, string access)
  {
    EnsureDatabaseConnection(database);

    string sql = $"GRANT {access} TO {QuoteName(user)}";

    _applicationDatabaseConnection!.ExecuteNonQuery(sql);
  }

  public void AddRoles(string database, string user, params string[] roles)
  {
    // Each role is checked and added one at a time.
    roles.ForEach(role => AddRole(database, user, role));
  }

  private void AddRole(string database, string user, string role)
  {
    EnsureDatabaseConnection(database);

    string roleCheckSql = @"
            SELECT users.name as username FROM sys.database_role_members rm 
            JOIN sys.database_principals roles ON rm.role_principal_id = roles.principal_id 
            JOIN sys.database_principals users ON rm.member_principal_id = users.principal_id
            WHERE roles.type = 'R'
            and users.name=@User
            and roles.name=@Role";

    // ToArray finishes the reader, so the shared connection is closed before ExecuteNonQuery opens
    // it again.
    var res = _applicationDatabaseConnection!.ExecuteReader(roleCheckSql, new Dictionary<string, string> { { "User", user }, { "Role", role } }).ToArray();

    if (!res.Any())
    {
      System.Diagnostics.Trace.WriteLine($"Add {role} to {user}");
      // USE switches to the target database first, because role membership belongs to one
      // database.
      _applicationDatabaseConnection!.ExecuteNonQuery($"USE {QuoteName(database)}; ALTER ROLE {QuoteName(role)} ADD MEMBER {QuoteName(user)}");
    }
  }

  public void CreateRoles(string database, string user, params string[] roles)
  {
    roles.ForEach(role => CreateRole(database, user, role));
  }

  private void CreateRole(string database, string user, string role)
  {
    EnsureDatabaseConnection(database);

    string sql = "SELECT DATABASE_PRINCIPAL_ID(@Role) as id";
    Dictionary<string, object>[] result = _applicationDatabaseConnection!.ExecuteReader(sql, new Dictionary<string, string> { { "Role", role } }).ToArray();

    // DATABASE_PRINCIPAL_ID returns NULL for an unknown role, which arrives as DBNull with an
    // empty ToString. Only then is the role created, owned by the user. Built-in roles such as
    // db_datareader already have an id and are not created.
    if (result.Any() && string.IsNullOrEmpty(result.First()["id"].ToString()))
    {
      sql = $"CREATE ROLE {QuoteName(role)} AUTHORIZATION {QuoteName(user)}";
      _applicationDatabaseConnection.ExecuteNonQuery(sql);
    }

    // Membership is added whether or not the role was just created.
    AddRole(database, user, role);
  }

  public void RemoveLogin(string user)
  {
    string sql = $"DROP LOGIN {QuoteName(user)}";

    _masterDatabaseConnection.ExecuteNonQuery(sql);
  }

  public void DropDatabase(string database)
  {
    // On other engines the database is first set to single user, and ROLLBACK IMMEDIATE ends open
    // transactions so other connections cannot block the drop. Both Azure editions get a plain
    // DROP.
    string sql = $"alter database {QuoteName(database)} set single_user with rollback immediate;DROP DATABASE {QuoteName(database)}";

    if (this.Engine() == DatabaseRepository.DatabaseEngine.AzureSql || Engine() == DatabaseRepository.DatabaseEngine.AzureSqlmi)
    {
      sql = $"DROP DATABASE {QuoteName(database)}";
    }

    _masterDatabaseConnection.ExecuteNonQuery(sql);
  }

  public void SetRecoveryModel(string database, DatabaseRecoveryModel recoveryModel)
  {
    string sql = $"ALTER DATABASE {database} SET RECOVERY {recoveryModel.ToString()}";
  }

  public void SetReadCommittedSnapshot(string database)
  {
    Dictionary<string, string> parameters = new Dictionary<string, string> { { "Name", database } };
    // Gives null when no database has that name, and the method then goes on to the ALTER.
    object result = _masterDatabaseConnection.ExecuteScalar("SELECT is_read_committed_snapshot_on FROM sys.databases WHERE name = @Name", parameters);

    if (result is bool ok && ok)
    {
      return; // already enabled
    }

    string sql = $"ALTER DATABASE {QuoteName(database)} SET READ_COMMITTED_SNAPSHOT ON WITH ROLLBACK IMMEDIATE;";

    _masterDatabaseConnection.ExecuteNonQuery(sql);
  }

  private static string ModifyConnectionString(IDatabaseConnection connection, string databaseName)
  {
    // Drops every segment that names a database, in any letter case, and appends Database=. For
    // example, Server=s;Initial Catalog=master;User Id=u becomes Server=s;User Id=u;Database=App;.
    string[] split = connection.ConnectionString.Split(';');
    StringBuilder connectionString = new StringBuilder();

    split.ForEach(s =>
    {
      if (!s.ToLowerInvariant().Contains("database=") && !s.ToLowerInvariant().Contains("initial catalog="))
      {
        connectionString.Append(s + ";");
      }
    });
    connectionString.Append("Database=" + databaseName + ";");

    return connectionString.ToString();
  }

  private DatabaseEngine Engine()
  {
    if (_databaseEngine.HasValue)
    {
      return _databaseEngine.Value;
    }

    // EngineEdition 5 maps to AzureSql and 8 to AzureSqlmi; any other value, such as 3, maps to
    // MsSql.
    int engineEdition = (int)_masterDatabaseConnection.ExecuteScalar("SELECT SERVERPROPERTY('EngineEdition') AS EngineEdition;", new Dictionary<string, string>());

    switch (engineEdition)
    {
      case (int)DatabaseEngine.AzureSql:
        _databaseEngine = DatabaseEngine.AzureSql;
        break;
      case (int)DatabaseEngine.AzureSqlmi:
        _databaseEngine = DatabaseEngine.AzureSqlmi;
        break;
      default:
        _databaseEngine = DatabaseEngine.MsSql;
        break;
    }

    return _databaseEngine.Value;
  }

  private void EnsureDatabaseConnection(string database)
  {
    // Built at most once: the first database name fixes the connection, and later calls with
    // another name reuse it. It uses the master connection's credential.
    if (_applicationDatabaseConnection is null)
    {
      // Create database connection for the specific database
      string connectionString = ModifyConnectionString(_masterDatabaseConnection, database);
      _applicationDatabaseConnection = new DatabaseConnection(connectionString, _masterDatabaseConnection.Credential!);
    }
  }

  private static string QuoteName(string? name)
  {
    // Doubling ] keeps the name inside the brackets, e.g. a]b becomes [a]]b]; null gives [].
    return "[" + name?.Replace("]", "]]") + "]";
  }

  private static string? QuoteLiteral(string? value)
  {
    // Doubles single quotes for use inside '...' literals, e.g. it's becomes it''s; null stays
    // null.
    return value?.Replace("'", "''");
  }
}
