/*
 * Wraps one SQL Server connection for installer tasks; it opens on construction and is shared by
 * every query method until Dispose closes it. Queries run as text commands on that connection,
 * with an optional timeout in seconds where a negative value keeps the command default. Row
 * queries become column-name dictionaries, while the server query reads registry values and server
 * properties in one batch and shapes them into SqlDatabaseServerInformation. Names in DROP and
 * ALTER statements are bracket-quoted, and existence checks use parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using PRIVITIA.Welfare.Common.Data.Sql;
using PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public class SqlConnectionManager : ISqlConnectionManager
    {
        private readonly SqlConnection _connection;

        public ConnectionState State => _connection.State;

        /// <summary>
        /// Uses SQL authentication against the server's default database; null arguments become
        /// empty strings and TrustServerCertificate is set, so the certificate chain is not
        /// validated. The connection opens here, so construction throws if the server cannot be
        /// reached.
        /// </summary>
        public SqlConnectionManager(string server, string user, string password)
        {
            var connectionString = new SqlConnectionStringBuilder
            {
                UserID = user ?? string.Empty,
                Password = password ?? string.Empty,
                DataSource = server ?? string.Empty,
                TrustServerCertificate = true
            }.ConnectionString;

            _connection = new SqlConnection(connectionString);
            _connection.Open();
        }

        /// <summary>
        /// Same as the other constructor but also sets the initial catalog, so commands run in that
        /// database unless they switch.
        /// </summary>
        public SqlConnectionManager(string server, string database, string user, string password)
        {
            var connectionString = new SqlConnectionStringBuilder
            {
                UserID = user ?? string.Empty,
                Password = password ?? string.Empty,
                DataSource = server ?? string.Empty,
                InitialCatalog = database ?? string.Empty,
                TrustServerCertificate = true
            }.ConnectionString;

            _connection = new SqlConnection(connectionString);
            _connection.Open();
        }

        /// <summary>
        /// Any exception is reported as false, including calling Open on a connection that is
        /// already open.
        /// </summary>
        public bool Open()
        {
            try
            {
                _connection.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Close()
        {
            try
            {
                _connection.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Closes and then disposes the connection; afterwards no command can run on this instance.
        /// </summary>
        public void Dispose()
        {
            _connection.Close();
            _connection.Dispose();
        }

        public IEnumerable<Dictionary<string, object>> ExecuteReader(string commandText, int commandTimeout = -1)
        {
            return ExecuteReader(commandText, new Dictionary<string, object>(), commandTimeout);
        }

        /// <summary>
        /// An iterator: nothing reaches the server until the result is enumerated, and the command
        /// and reader stay open until enumeration ends or the enumerator is disposed. Each row is a
        /// new dictionary, so rows can be kept after moving on. Parameters are added by name with
        /// the type inferred from the value.
        /// </summary>
        public IEnumerable<Dictionary<string, object>> ExecuteReader(string commandText, IDictionary<string, object> parameters, int commandTimeout = -1)
        {
            using (var command = new SqlCommand(commandText, _connection))
            {
                // A negative timeout keeps SqlCommand's default, and 0 means no limit.
                if (commandTimeout >= 0)
                {
                    command.CommandTimeout = commandTimeout;
                }

                foreach (var parameter in parameters)
                {
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                }

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return Map(reader);
                    }
                }
            }
        }

        public int ExecuteNonQuery(string commandText, int commandTimeout = -1)
        {
            using (var command = new SqlCommand(commandText, _connection))
            {
                if (commandTimeout >= 0)
                {
                    command.CommandTimeout = commandTimeout;
                }

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there is no row.
        /// </summary>
        public object ExecuteScalar(string commandText, int commandTimeout = -1)
        {
            using (var command = new SqlCommand(commandText, _connection))
            {
                if (commandTimeout >= 0)
                {
                    command.CommandTimeout = commandTimeout;
                }

                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Switches to master and alters the login; the login name is bracket-quoted and single
        /// quotes in the password are doubled, so O'Brien appears as 'O''Brien' in the statement.
        /// </summary>
        public int ChangePassword(string user, string password)
        {
            using (var command = new SqlCommand("USE MASTER ALTER LOGIN " + QuoteIdentifier(user) + " WITH PASSWORD = '" + EscapeLiteral(password) + "'", _connection))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// One batch reads the domain and Windows version values from the server's registry through
        /// xp_regread and returns them with server properties as a single row.
        /// </summary>
        public SqlDatabaseServerInformation SelectServerInformation()
        {
            using (var sqlCommand = new SqlCommand(@"
DECLARE @Domain nvarchar(1000)
DECLARE @OperatingSystem nvarchar(1000)
DECLARE @CurrentVersion nvarchar(100)
DECLARE @CurrentMajorVersionNumber INT
DECLARE @CurrentMinorVersionNumber INT
DECLARE @CurrentBuildNumber nvarchar(100)

EXEC master.dbo.xp_regread 'HKEY_LOCAL_MACHINE', 'SYSTEM\CurrentControlSet\services\Tcpip\Parameters', N'Domain', @Domain OUTPUT
EXEC master.dbo.xp_regread 'HKEY_LOCAL_MACHINE', 'Software\Microsoft\Windows NT\CurrentVersion', N'ProductName', @OperatingSystem OUTPUT
EXEC master.dbo.xp_regread 'HKEY_LOCAL_MACHINE', 'Software\Microsoft\Windows NT\CurrentVersion', N'CurrentVersion', @CurrentVersion OUTPUT
EXEC master.dbo.xp_regread 'HKEY_LOCAL_MACHINE', 'Software\Microsoft\Windows NT\CurrentVersion', N'CurrentMajorVersionNumber', @CurrentMajorVersionNumber OUTPUT
EXEC master.dbo.xp_regread 'HKEY_LOCAL_MACHINE', 'Software\Microsoft\Windows NT\CurrentVersion', N'CurrentMinorVersionNumber', @CurrentMinorVersionNumber OUTPUT
EXEC master.dbo.xp_regread 'HKEY_LOCAL_MACHINE', 'Software\Microsoft\Windows NT\CurrentVersion', N'CurrentBuildNumber', @CurrentBuildNumber OUTPUT

SELECT
Cast(SERVERPROPERTY('MachineName') as nvarchar) AS MachineName,
@Domain AS DomainName,
@OperatingSystem AS OsName,
@CurrentVersion AS OsVersion,
@CurrentMajorVersionNumber AS OsMajorVersionNumber,
@CurrentMinorVersionNumber AS OsMinorVersionNumber,
@CurrentBuildNumber AS OsBuildNumber,
SERVERPROPERTY('ProductVersion') AS DbProductVersion,
SERVERPROPERTY('ProductLevel') AS DbProductLevel,
SERVERPROPERTY('Edition') AS DbProductEdition
", _connection))
            {
                using (var reader = sqlCommand.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // With a domain the name is MachineName.DomainName, so "db01" and
                        // "corp.local" give "db01.corp.local"; otherwise it is the machine name,
                        // or an empty string when that is missing.
                        var serverName = !string.IsNullOrWhiteSpace(ReadValue<string>(reader, "DomainName"))
                            ? ReadValue<string>(reader, "MachineName") + "." + ReadValue<string>(reader, "DomainName")
                            : ReadValue<string>(reader, "MachineName") ?? "";

                        var osName = ReadValue<string>(reader, "OsName");
                        // Prefixes "Microsoft " to names that start with Windows but not already
                        // with Microsoft, so "Windows Server" becomes "Microsoft Windows Server".
                        if (!string.IsNullOrWhiteSpace(osName)
                            && osName.StartsWith("Windows", StringComparison.InvariantCultureIgnoreCase)
                            && !osName.StartsWith("Microsoft", StringComparison.InvariantCultureIgnoreCase))
                        {
                            osName = "Microsoft " + osName;
                        }

                        // A major number of 0, which ReadValue also returns for NULL, selects
                        // CurrentVersion plus build, so "6.3" and "9600" give "6.3.9600";
                        // otherwise the result is major.minor.build, such as "10.0.17763".
                        var osVersion = ReadValue<int>(reader, "OsMajorVersionNumber") == 0
                            ? ReadValue<string>(reader, "OsVersion") + "." + ReadValue<string>(reader, "OsBuildNumber")
                            : $"{ReadValue<int>(reader, "OsMajorVersionNumber")}.{ReadValue<int>(reader, "OsMinorVersionNumber")}.{ReadValue<string>(reader, "OsBuildNumber")}";

                        var name = SqlDatabaseVersionUtil.ToFriendlyVersion((string)reader["DbProductVersion"]);

                        // The nested initializers set members on the objects that the
                        // SqlDatabaseServerInformation constructor already created.
                        return new SqlDatabaseServerInformation
                        {
                            ServerInformation =
                            {
                                Name = serverName,
                                ServerRole = ServerRole.None,
                                OsName = osName,
                                OsVersion = osVersion
                            },
                            SoftwareInformation =
                            {
                                Name = name,
                                Version = ReadValue<string>(reader, "DbProductVersion"),
                                Level = ReadValue<string>(reader, "DbProductLevel"),
                                Edition = ReadValue<string>(reader, "DbProductEdition")
                            }
                        };
                    }
                }
            }

            throw new Exception("unable to select server information");
        }

        /// <summary>
        /// Returns the raw product version from the first row; an empty result throws.
        /// </summary>
        public string SelectVersion()
        {
            using (var sqlCommand = new SqlCommand("SELECT CONVERT (varchar, SERVERPROPERTY('productversion'))", _connection))
            {
                using (var reader = sqlCommand.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return (string)reader[0];
                    }
                }
            }

            throw new Exception("unable to select version");
        }

        /// <summary>
        /// Puts the raw version in parentheses after the friendly name.
        /// </summary>
        public string SelectFriendlyVersion()
        {
            var sqlVersion = SelectVersion();
            var friendlyVersion = SqlDatabaseVersionUtil.ToFriendlyVersion(sqlVersion);
            return $"{friendlyVersion} ({sqlVersion})";
        }

        /// <summary>
        /// Returns the server's default collation name; an empty result throws.
        /// </summary>
        public string SelectCollation()
        {
            using (var sqlCommand = new SqlCommand("SELECT CONVERT (varchar, SERVERPROPERTY('collation'))", _connection))
            {
                using (var reader = sqlCommand.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return (string)reader[0];
                    }
                }
            }

            throw new Exception("unable to select collation");
        }

        /// <summary>
        /// Counts matching rows in the sysdatabases view, sending a null name as an empty string.
        /// </summary>
        public bool DatabaseExist(string name)
        {
            using (var sqlCommand = new SqlCommand("SELECT COUNT(*) FROM SYSDATABASES WHERE NAME = @name", _connection))
            {
                sqlCommand.Parameters.AddWithValue("@name", name ?? string.Empty);
                // COUNT(*) comes back as an int, so the unboxing cast matches.
                return (int)sqlCommand.ExecuteScalar() > 0;
            }
        }

        public bool UserExist(string name)
        {
            using (var sqlCommand = new SqlCommand("SELECT COUNT(*) FROM master.dbo.syslogins WHERE name = @name", _connection))
            {
                sqlCommand.Parameters.AddWithValue("@name", name ?? string.Empty);
                return (int)sqlCommand.ExecuteScalar() > 0;
            }
        }

        /// <summary>
        /// Issues DROP DATABASE with the bracket-quoted name and the default timeout; it throws if
        /// the database is absent or in use.
        /// </summary>
        public void DeleteDatabase(string name)
        {
            var sqlCommand = "DROP DATABASE " + QuoteIdentifier(name);
            ExecuteNonQuery(sqlCommand);
        }

        /// <summary>
        /// Returns true only when the database existed and the drop finished without an exception.
        /// </summary>
        public bool DeleteDatabaseIfExist(string name)
        {
            if (!DatabaseExist(name))
            {
                return false;
            }
            DeleteDatabase(name);
            return true;
        }

        public void DeleteUser(string name)
        {
            var sqlCommand = "DROP LOGIN " + QuoteIdentifier(name);
            ExecuteNonQuery(sqlCommand);
        }

        /// <summary>
        /// Same check-then-drop pattern, applied to server logins.
        /// </summary>
        public bool DeleteUserIfExist(string name)
        {
            if (!UserExist(name))
            {
                return false;
            }
            DeleteUser(name);
            return true;
        }

        /// <summary>
        /// Wraps the name in brackets and doubles each closing bracket so the text stays one
        /// identifier: a]b becomes [a]]b] and null becomes [].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted T-SQL literal; null becomes an empty
        /// string.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Copies every column of the current row into a dictionary keyed by column name; a
        /// repeated name keeps the last column's value, and SQL NULL is stored as DBNull.Value.
        /// </summary>
        private static Dictionary<string, object> Map(IDataRecord reader)
        {
            var map = new Dictionary<string, object>();
            for (var i = 0; i < reader.FieldCount; i++)
            {
                map[reader.GetName(i)] = reader[i];
            }
            return map;
        }

        /// <summary>
        /// Returns default(T) when the column is missing or the cast fails, and that covers SQL
        /// NULL because the reader yields DBNull.Value rather than null.
        /// </summary>
        private static T ReadValue<T>(SqlDataReader reader, string column)
        {
            try
            {
                var obj = reader[column];
                if (obj != null)
                {
                    return (T)obj;
                }
                return default(T);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
