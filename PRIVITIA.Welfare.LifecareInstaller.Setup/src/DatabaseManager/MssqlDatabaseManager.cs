/*
 * Creates and drops a SQL Server database, its login and a second read login for one sub system.
 * CreateUserAndDatabase first works on master to create the database and login, then reconnects to
 * the new database to set options, map the login to a user with roles and SHOWPLAN, create the
 * configured roles and schema, and run the install script. Each step opens its own connection
 * through DbConnect, which fills any missing login, password, server or database from
 * DatabaseConfiguration. SQL is sent through the base class's ExecuteNonQuery and ExecuteReader,
 * and role names come from the INI configuration in Cfg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using Microsoft.Data.SqlClient;
using WE.Deploy.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DatabaseManager
{
	/// <summary>
	/// Microsoft Sql Server implementation of the database manager.
	/// </summary>
	public class MssqlDatabaseManager: SqlDatabaseManager
	{
		/// <summary>
		/// When false, RunScript does nothing; the same flag is also handed to the base
		/// constructor.
		/// </summary>
		private readonly bool _runKz1Srv;

		public MssqlDatabaseManager(InstallContext installContext, SubSystemParameters parameters, IConfigurationFile cfg, DatabaseConfiguration databaseConfiguration, bool runKz1Srv = true)
			: base(installContext, parameters, cfg, databaseConfiguration, runKz1Srv)
		{
			_runKz1Srv = runKz1Srv;
		}

        /// <summary>
        /// Checks if Database already exists.
        /// </summary>
        /// <returns>True if exists, otherwise false.</returns>
        public override bool CheckIfDatabaseExists()
        {
            // The check runs from master, because DbConnect() without a name opens the target
            // database itself, which fails when that database does not exist.
            using (var conn = DbConnect("master"))
            {
                return CheckIfDatabaseExists(conn);
            }
        }

        /// <summary>
        /// Checks if login user exists.
        /// </summary>
        /// <returns>True if exists, otherwise false.</returns>
        public bool CheckIfUserExists()
        {
            using (var conn = DbConnect("master"))
            {
                return CheckIfUserExists(conn, DatabaseConfiguration.UserLogin);
            }
        }

        /// <summary>
        /// Creates a new database and login user.
        /// </summary>
        public override void CreateUserAndDatabase()
        {
            // Logins are server-wide and the new database does not exist yet, so this first block
            // must run on master before anything connects to the database.
            using (var conn = DbConnect("master"))
            {
                CreateDatabase(conn);

                // An existing login is kept, and only its password is reset below, so a rerun does
                // not fail on CREATE LOGIN.
                if (!CheckIfUserExists(conn, DatabaseConfiguration.UserLogin))
                {
                    CreateUser(conn, DatabaseConfiguration.UserLogin, DatabaseConfiguration.UserPassword);
                }

                SetUserPassword(conn, DatabaseConfiguration.UserLogin, DatabaseConfiguration.UserPassword);
            }

            // DbConnect() uses DatabaseConfiguration.Name as the initial catalog, so this block
            // only works after CreateDatabase has succeeded.
            using (var conn = DbConnect())
            {
                SetDatabaseOptions(conn);
                SetUserOptions(conn);

                // SetUserRights creates the database user for the login with sp_grantdbaccess,
                // which the role memberships here and the schema owner further down depend on.
                SetUserRights(conn);
                CreateUserRoles(conn);

                // The schema is optional: an empty name skips it, and an existing schema is left
                // alone.
                if (!string.IsNullOrEmpty(DatabaseConfiguration.Schema) && !CheckIfSchemaExists(conn, DatabaseConfiguration.Schema))
                {
                    CreateSchema(conn, DatabaseConfiguration.Schema, DatabaseConfiguration.UserLogin);
                }
            }

            // The install script runs only after the database, login and roles exist, and
            // RunScript skips it when _runKz1Srv is false.
            if (!string.IsNullOrEmpty(Parameters.SqlInstallFile))
            {
                RunScript(Parameters.SqlInstallFile);
            }

            // A read login is created only when its name is non-empty and differs from the owner
            // login, ignoring case. ReadUserLogin must not be null, because its Length is read
            // directly.
            if (DatabaseConfiguration.ReadUserLogin.Length > 0 && !DatabaseConfiguration.ReadUserLogin.Equals(DatabaseConfiguration.UserLogin, StringComparison.InvariantCultureIgnoreCase))
            {
                CreateReadUser();
            }
        }

        /// <summary>
        /// Drops the database.
        /// </summary>
        public override void DropDatabase()
        {
            using (var conn = DbConnect("master"))
            {
                // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects other sessions so
                // that DROP is not blocked by open connections. Both statements run from master
                // because a database cannot be dropped while this connection is using it.
                ExecuteNonQuery(conn, $"ALTER DATABASE {DatabaseConfiguration.Name} SET SINGLE_USER WITH ROLLBACK IMMEDIATE");
                ExecuteNonQuery(conn, $"DROP DATABASE {DatabaseConfiguration.Name}");
            }
        }

        /// <summary>
        /// Checks if database exists.
        /// </summary>
        /// <returns>True if exists.</returns>
        private bool CheckIfDatabaseExists(DbConnection conn)
        {
            // COUNT(*) always yields exactly one row, read as an int. Returning inside the foreach
            // ends the lazy enumeration, which disposes the reader and the command.
            foreach (var row in ExecuteReader(conn, "SELECT COUNT(*) AS Num FROM SYSDATABASES WHERE NAME=@Name", new { DatabaseConfiguration.Name }))
            {
                return (int) row["Num"] > 0;
            }
            return false;
        }

        /// <summary>
        /// Checks if schema exists.
        /// </summary>
        /// <returns>True if exists.</returns>
        private bool CheckIfSchemaExists(DbConnection conn, string name)
        {
            foreach (var row in ExecuteReader(conn, "SELECT COUNT(*) AS Num FROM sys.schemas WHERE name = @name", new { name }))
            {
                return (int) row["Num"] > 0;
            }
            return false;
        }

        /// <summary>
        /// Creates a database schema.
        /// </summary>
        private void CreateSchema(DbConnection conn, string name, string login)
        {
            // The owner is named by the login, which resolves to the database user of the same
            // name that sp_grantdbaccess created.
            ExecuteNonQuery(conn, $"CREATE SCHEMA {name} AUTHORIZATION {login}");
        }

        public override void RunScript(string script)
        {
            // With _runKz1Srv false, every script request, including the install file, is ignored.
            if (_runKz1Srv)
            {
                base.RunScript(script);
            }
        }

        /// <summary>
        /// Checks if login user exists.
        /// </summary>
        /// <returns>True if user exists.</returns>
        private bool CheckIfUserExists(DbConnection conn, string login)
        {
            // syslogins is server-wide, so this finds logins created for any database on the
            // server.
            foreach (var row in ExecuteReader(conn, "SELECT COUNT(*) AS Num FROM master.dbo.syslogins WHERE name = @Name", new { Name = login }))
            {
                return (int) row["Num"] > 0;
            }
            return false;
        }

        /// <summary>
        /// Creates login user.
        /// </summary>
        private void CreateUser(DbConnection conn, string login, string password)
        {
            // Password policy checks are turned off, and the new login's default database is the
            // one being installed.
            string sql = $"CREATE LOGIN {login} WITH PASSWORD = '@Password', CHECK_POLICY = OFF, DEFAULT_DATABASE = {DatabaseConfiguration.Name}";
            ExecuteNonQuery(conn, sql, new { Password = password });
        }

        /// <summary>
        /// Sets login user password.
        /// </summary>
        private void SetUserPassword(DbConnection conn, string login, string password)
        {
            string sql = "EXEC sp_password NULL, @Password, @Login";
            // sp_password with NULL as the old password sets the password directly. A null
            // password is sent as an empty string so the parameter always carries a value.
            ExecuteNonQuery(conn, sql, new { Password = password ?? string.Empty, Login = login });
        }

        /// <summary>
        /// Sets default values for login user .
        /// </summary>
        private void SetUserOptions(DbConnection conn)
        {
            // Also covers a login that existed before this install, whose default database may
            // point elsewhere.
            ExecuteNonQuery(conn, "EXEC sp_defaultdb @Login, @Database", new { Login = DatabaseConfiguration.UserLogin, Database = DatabaseConfiguration.Name });
        }

        /// <summary>
        /// Sets user rights.
        /// </summary>
        private void SetUserRights(DbConnection conn)
        {
            // sp_grantdbaccess maps the login to a database user of the same name, which must
            // exist before sp_addrolemember can add it to roles.
            ExecuteNonQuery(conn, "EXEC sp_grantdbaccess @Login", new { Login = DatabaseConfiguration.UserLogin });

            // OWNERROLES is a comma-separated list in the Databas section; when the key is blank,
            // no memberships are added.
            foreach (var role in GetRolesFromIniFile("OWNERROLES"))
            {
                ExecuteNonQuery(conn, "EXEC sp_addrolemember @Role, @Login", new { Role = role, Login = DatabaseConfiguration.UserLogin });
            }

            // SHOWPLAN lets the login see query execution plans in this database.
            ExecuteNonQuery(conn, $"GRANT SHOWPLAN TO {DatabaseConfiguration.UserLogin}");
        }

        /// <summary>
        /// Sets the role that is defined to be only user that can update data in the schema.
        /// Also sets all other roles needed by the login.
        /// </summary>
        private void CreateUserRoles(DbConnection conn)
        {
            // Without a ROLE entry, no roles are created at all, including the external ones.
            var role = Cfg.Read("DATABAS", "ROLE", "");
            if (string.IsNullOrEmpty(role))
            {
                return;
            }

            role = role.ToUpperInvariant();
            ExecuteNonQuery(conn, "EXEC sp_addrole @Role, @Owner", new { Role = role, Owner = DatabaseConfiguration.UserLogin });
            // The second role replaces the last three characters with LAS: a ROLE of "abcupd"
            // creates "ABCUPD" and "ABCLAS". The value must have at least three characters, or
            // Substring throws.
            ExecuteNonQuery(conn, "EXEC sp_addrole @Role, @Owner", new { Role = role.Substring(0, role.Length - 3) + "LAS", Owner = DatabaseConfiguration.UserLogin });

            // EXTERNAL_ROLES is separated by semicolons, not commas. Empty entries are dropped,
            // but names are neither trimmed nor upper-cased, unlike ROLE.
            foreach (var externalRole in Cfg.Read("DATABAS", "EXTERNAL_ROLES", "").Split(';').Where(er => er.Length > 0))
            {
                ExecuteNonQuery(conn, "EXEC sp_addrole @Role, @Owner", new { Role = externalRole, Owner = DatabaseConfiguration.UserLogin });
            }
        }

        /// <summary>
        /// Sets database's options.
        /// </summary>
        private void SetDatabaseOptions(DbConnection conn)
        {
            // FULL recovery keeps log records until the log is backed up. PARAMETERIZATION FORCED
            // makes SQL Server parameterize literals in queries, and QUOTED_IDENTIFIER OFF makes
            // double quotes delimit strings by default.
            ExecuteNonQuery(conn, 
                $@"ALTER DATABASE {DatabaseConfiguration.Name} SET
  ANSI_NULL_DEFAULT OFF,
  RECOVERY FULL,
  PAGE_VERIFY CHECKSUM,
  AUTO_CLOSE OFF,
  AUTO_SHRINK OFF,
  AUTO_CREATE_STATISTICS ON,
  AUTO_UPDATE_STATISTICS ON,
  QUOTED_IDENTIFIER OFF,
  PARAMETERIZATION FORCED");
        }

        /// <summary>
        /// Creates an database.
        /// </summary>
        private void CreateDatabase(DbConnection conn)
        {
            // Creation uses the server's default file locations and sizes.
            CreateDatabaseUsingDefaults(conn);
        }

        private void CreateDatabaseUsingDefaults(DbConnection conn)
        {
            var createDbSql = $"CREATE DATABASE {DatabaseConfiguration.Name}";

            Log.TraceMsg(LogEventType.Information, "About to CREATE database with SQL: " + createDbSql);

            ExecuteNonQuery(conn, createDbSql);

            Log.TraceMsg(LogEventType.Information, "Database has been created successfully.");
        }

        private void CreateDatabaseUsingConfiguration(DbConnection conn, string filename, string logFilename, int size)
        {
            var createDbSql = CreateDatabaseSqlUsingConfiguration(DatabaseConfiguration.Name, Cfg.Name, filename, logFilename, size);

            Log.TraceMsg(LogEventType.Information, "About to CREATE database with SQL: " + createDbSql);

            ExecuteNonQuery(conn, createDbSql);

            Log.TraceMsg(LogEventType.Information, "Database has been created successfully.");
        }

        /// <summary>
        /// Builds one statement with a primary data file and a log file, whose logical names are
        /// the mapped prefix plus Data or Log. For example, cfgName "kir.ini" and size 99 give
        /// NAME=KI0Data with SIZE=20, MAXSIZE=120 and FILEGROWTH=5 MB, and NAME=KI0Log with
        /// SIZE=50, MAXSIZE=400 and FILEGROWTH=5 MB.
        /// </summary>
        protected static string CreateDatabaseSqlUsingConfiguration(string name, string cfgName, string filename, string logFilename, int size)
        {
            var sb = new StringBuilder();
            var sdd = GetSddFromIniFileName(cfgName);

            // Create database
            CalculateSize(size, out int minSize, out int maxSize, out int growthSize);
            // SIZE and MAXSIZE carry no unit suffix, which SQL Server reads as megabytes.
            sb.Append($"CREATE DATABASE {name} ON PRIMARY (NAME={sdd}Data,FILENAME='{filename}',SIZE={minSize},MAXSIZE={maxSize},FILEGROWTH={growthSize} MB)");

            // Create database log
            CalculateLogSize(size, out int minLogSize, out int maxLogSize, out int logGrowthSize);
            sb.Append($" LOG ON (NAME={sdd}Log,FILENAME='{logFilename}',SIZE={minLogSize},MAXSIZE={maxLogSize},FILEGROWTH={logGrowthSize} MB)");

            return sb.ToString();
        }

        private void GetMssqlDefaultPaths(DbConnection conn, out string filename, out string logFilename)
        {
            Dictionary<string, object>[] result = null;
            try
            {
                result = ExecuteReader(conn,
                    @"declare @DefaultData nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'DefaultData', @DefaultData output

declare @DefaultLog nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'DefaultLog', @DefaultLog output

declare @MasterData nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer\Parameters', N'SqlArg0', @MasterData output
select @MasterData=substring(@MasterData, 3, 255)
select @MasterData=substring(@MasterData, 1, len(@MasterData) - charindex('\', reverse(@MasterData)))

declare @MasterLog nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer\Parameters', N'SqlArg2', @MasterLog output
select @MasterLog=substring(@MasterLog, 3, 255)
select @MasterLog=substring(@MasterLog, 1, len(@MasterLog) - charindex('\', reverse(@MasterLog)))

select 
    isnull(@DefaultData, @MasterData) DefaultData, 
    isnull(@DefaultLog, @MasterLog) DefaultLog").ToArray();
            }
            catch (Exception e)
            {
                Log.TraceMsg(LogEventType.Information, "Failed to read default paths from MSSQL due to: " + e.Message);
            }

            if (result == null || result.Length == 0)
            {
                filename = string.Empty;
                logFilename = string.Empty;
                return;
            }

            filename = (string)result[0]["DefaultData"];
            logFilename = (string)result[0]["DefaultLog"];
        }

        /// <summary>
        /// Calculates the size of the database file.
        /// </summary>
        protected static void CalculateSize(int size, out int minSize, out int maxSize, out int growthSize)
        {
            // Integer division on size + 1: size 99 gives min 20, max 120 and growth 5; size 999
            // gives 200, 1200 and 50.
            minSize = (size + 1)/5;
            maxSize = (int)((size + 1) * 1.2);
            growthSize = (size + 1)/20;
        }

        protected static void CalculateLogSize(int size, out int minSize, out int maxSize, out int growthSizeMb)
        {
            // The log starts at one fifth of size + 1 but never below 50, may grow to eight times
            // that, and grows by a tenth of it. Size 99 gives 50, 400 and 5; size 999 gives 200,
            // 1600 and 20.
            minSize = Math.Max((size + 1)/5, 50);
            maxSize = minSize*8;
            growthSizeMb = minSize/10;
        }

        /// <summary>
        /// Creates the read user.
        /// </summary>
        private void CreateReadUser()
        {
            // Handled like the owner login: created on master if missing, then its password is
            // always reset.
            using (var conn = DbConnect("master"))
            {
                if (!CheckIfUserExists(conn, DatabaseConfiguration.ReadUserLogin))
                {
                    CreateUser(conn, DatabaseConfiguration.ReadUserLogin, DatabaseConfiguration.ReadUserPassword);
                }

                SetUserPassword(conn, DatabaseConfiguration.ReadUserLogin, DatabaseConfiguration.ReadUserPassword);
            }

            using (var conn = DbConnect())
            {
                var readUserRoles = new List<string>();
                // With ROLE set, the read login joins only that role and not the derived LAS role;
                // otherwise it gets the comma-separated USERROLES list.
                var role = Cfg.Read("DATABAS", "ROLE", "").ToUpper();
                if (!string.IsNullOrWhiteSpace(role))
                {
                    readUserRoles.Add(role);
                }
                else
                {
                    readUserRoles.AddRange(GetRolesFromIniFile("USERROLES"));
                }

                ExecuteNonQuery(conn, "EXEC sp_grantdbaccess @Login", new { Login = DatabaseConfiguration.ReadUserLogin });

                foreach (var readUserRole in readUserRoles)
                {
                    ExecuteNonQuery(conn, "EXEC sp_addrolemember @Role, @Login", new { Role = readUserRole, Login = DatabaseConfiguration.ReadUserLogin });
                }

                ExecuteNonQuery(conn, $"GRANT SHOWPLAN TO {DatabaseConfiguration.ReadUserLogin}");
            }
        }

        /// <summary>
        /// Grants View Definition to the read user.
        /// </summary>
        public override void GrantViewDefinition()
        {
            using (var conn = DbConnect())
            {
                // Runs on its own connection to the target database, so the read user must already
                // exist there.
                ExecuteNonQuery(conn, $"GRANT VIEW DEFINITION TO {DatabaseConfiguration.ReadUserLogin}");
            }
        }

        /// <summary>
        /// Connects to the database.
        /// </summary>
        /// <returns>Channel to the database.</returns>
        public override IDatabaseConnection Connect(bool admin)
        {
            // Both choices open the configured database; only the credentials differ.
            var dbConn = admin 
                ? DbConnect(login: DatabaseConfiguration.AdminLogin, password: DatabaseConfiguration.AdminPassword)
                : DbConnect(login: DatabaseConfiguration.UserLogin, password: DatabaseConfiguration.UserPassword);
            // The wrapper owns the open connection, so disposing it closes that connection.
            return new SqlDatabaseConnection(this, dbConn);
        }

        protected virtual DbConnection DbConnect(string databaseName = null, string login = null, string password = null)
        {
            // Each null argument falls back to the configured admin login, password, host or
            // database name, and a null in the configuration becomes an empty string.
            DbConnection conn = new SqlConnection(new SqlConnectionStringBuilder
            {
                UserID = login ?? DatabaseConfiguration.AdminLogin ?? string.Empty,
                Password = password ?? DatabaseConfiguration.AdminPassword ?? string.Empty,
                DataSource = DatabaseConfiguration.Host ?? string.Empty,
                InitialCatalog = databaseName ?? DatabaseConfiguration.Name ?? string.Empty,
                TrustServerCertificate = true
            }.ConnectionString);

            // The connection is returned already open, and the caller owns it and must dispose it.
            conn.Open();
            return conn;
        }

        // This only works for installations done with LifecareInstaller
        #region Legacy
        protected static string GetSddFromIniFileName(string name)
        {
            var sddMappings = new Dictionary<string, string>
                                  {
                                      { "GA1", "PCC" }, { "KIR", "KI0" }, { "KAR", "KIF" }, { "FTB", "EKO" },
                                      { "IFO", "LD0" }, { "VOO", "KQ0" }, { "BOU", "KJ1" }, { "CCC", "PRIVITIACommon" },
                                      { "LIFECARE", "Lifecare" }
                                  };
            // Names starting with LIFECARE in any case map as a whole; otherwise the first three
            // characters are upper-cased, so the name needs at least three. An unmapped key is
            // returned as is: "abc.ini" gives "ABC".
            var key = name.ToUpperInvariant().StartsWith("LIFECARE") ? "LIFECARE" : name.Substring(0, 3).ToUpperInvariant();
            return sddMappings.ContainsKey(key) ? sddMappings[key] : key;
        }

        private List<string> GetRolesFromIniFile(string key)
        {
            // Reads a comma-separated list from the Databas section and trims each entry; a blank
            // or missing value gives an empty list.
            var roles = Cfg.Read("Databas", key, "");
            if (string.IsNullOrWhiteSpace(roles))
            {
                return new List<string>();
            }

            return roles.Split(',').Select(membership => membership.Trim()).ToList();
        }
        #endregion
    }
}
