/*
 * Tracks the schema versions of one database in a DatabaseVersion table.
 * MakeSureVersionTableExists creates the table if it is absent, GetLatestVersion reads the most
 * recent attempt, and the Set and Update methods append rows through Insert. The read and create
 * steps open their own connection and switch to the configured database with USE, while inserts go
 * through Database.ExecuteNonQuery. Insert failures are logged under the domain and rethrown.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using PRIVITIA.Welfare.Common.Data;

namespace WE.Deploy.Maintenance
{
  public class DbVersioner : IDbVersion
  {
    private readonly Database _database;
    private readonly string _domain;

    public DbVersioner(Database database, string domain)
    {
      _database = database;
      _domain = domain;
    }

    public void MakeSureVersionTableExists()
    {
      // Doubling ] keeps the name inside the bracket-quoted identifier, so a]b becomes [a]]b].
      var databaseName = _database.Configuration.Name?.Replace("]", "]]");
      // The CREATE runs only when no user table named DatabaseVersion exists, so this can be
      // called before every install.
      var createIfNotExistsDatabaseVersionTableCommandText = $"use [{databaseName}] IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DatabaseVersion' AND xtype='U')\r\n                    BEGIN\r\n                    CREATE TABLE [DatabaseVersion](\r\n                        [InstallStarted] [datetime2] NOT NULL DEFAULT GETDATE(),\r\n                        [Success] [bit] NOT NULL,\r\n                        [Version] [int] NOT NULL,\r\n                        [AddedBy] [nvarchar](20) NOT NULL\r\n                    ) ON [PRIMARY]\r\n                    END";
      using (var connection = CreateConnection())
      {
        connection.Open();
        using (var command = CreateCommand(createIfNotExistsDatabaseVersionTableCommandText, connection))
        {
          command.ExecuteNonQuery();
        }
      }
    }

    public DbVersion GetLatestVersion()
    {
      var databaseName = _database.Configuration.Name?.Replace("]", "]]");
      using (var connection = CreateConnection())
      {
        connection.Open();
        // Latest means the newest InstallStarted, not the highest version. A failed last attempt
        // is returned as is, so callers must check Success.
        var getLatestVersion = $"use [{databaseName}] SELECT top 1 * from DatabaseVersion order by InstallStarted desc";
        using (var command = CreateCommand(getLatestVersion, connection))
        {
          using (var reader = command.ExecuteReader())
          {
            if (!reader.Read())
            {
              // An empty table yields DbVersion.Zero: version 0, counted as successful.
              return DbVersion.Zero;
            }

            var installStarted = (DateTime)reader["InstallStarted"];
            var success = (bool)reader["Success"];
            var version = (int)reader["Version"];
            var addedBy = (string)reader["AddedBy"];

            return new DbVersion(installStarted, success, version, addedBy);
          }
        }
      }
    }

    /// <summary>
    /// Subclasses can override these factories. CreateCommand casts the connection to
    /// SqlConnection, so overriding one usually means overriding the other.
    /// </summary>
    protected virtual IDbConnection CreateConnection()
    {
      return new SqlConnection(_database.Configuration.ConnectionString);
    }

    protected virtual IDbCommand CreateCommand(string getLatestVersion, IDbConnection connection)
    {
      return new SqlCommand(getLatestVersion, (SqlConnection)connection);
    }

    public void SetSucceededVersion(int version)
    {
      Insert(_database, _domain, version, true);
    }

    public void SetFailedVersion(int version)
    {
      Insert(_database, _domain, version, false);
    }

    public void UpdateDatabaseVersion(int version, bool succeeded, string addedBy)
    {
      // The two Set methods always record AddedBy as Machine; this one lets the caller name the
      // author. The column holds at most 20 characters.
      Insert(_database, _domain, version, succeeded, addedBy);
    }

    private static void Insert(Database database, string domain, int version, bool success, string addedBy = "Machine")
    {
      try
      {
        var parameters = new IDataParameter[]
        {
          new SqlParameter("success", SqlDbType.Bit) { Value = success },
          new SqlParameter("version", SqlDbType.Int) { Value = version },
          new SqlParameter("addedBy", SqlDbType.NVarChar) { Value = addedBy }
        };

        var queryText =
          "INSERT INTO DatabaseVersion (InstallStarted, Success, Version, AddedBy) VALUES (GETDATE(), @success, @version, @addedBy)";
        // There is no USE prefix here, so the row goes to whichever database
        // Database.ExecuteNonQuery connects to.
        database.ExecuteNonQuery(CommandType.Text, queryText, parameters);
      }
      catch (Exception ex)
      {
        var queryText =
          "INSERT INTO DatabaseVersion (InstallStarted, Success, Version, AddedBy) VALUES (GETDATE(), @success, @version, @addedBy)";
        var message = $"Failed to insert version information. Command text: {queryText}";

        // Logged under the domain, then rethrown with the command text in the message and the
        // original exception as the inner one.
        SysLogWithSource.ReportError<DbVersioner>(domain, message, ex);
        throw new Exception(message, ex);
      }
    }

    /// <summary>
    /// Text shown when the latest recorded install failed; the X is literal text in the message,
    /// not a substituted value.
    /// </summary>
    public string GetRecoverDbMessage(int failedVersion)
    {
      return
        $"Database is broken! Last database install failed on version: {failedVersion}. " +
        "You'll have to manually correct issues introduced by the failure in that version." +
        "After fixing all issues, run Install with parameter \"SetDatabaseVersionBeforeStarting=X\"";
    }
  }
}
