/*
 * Runs SQL Server commands over one SqlConnection built from a connection string and credential,
 * opening it for each call and closing it afterwards. CreateCommand builds each command with a
 * fixed timeout and string parameters, which then runs as a reader, a non-query or a scalar. Map
 * turns each reader row into a dictionary keyed by column name. Because the connection is shared,
 * a reader enumeration must end before another call opens the connection again.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;

namespace WE.Deploy.DAL;

public class DatabaseConnection : IDatabaseConnection
{
  private readonly DbConnection _connection;

  public DatabaseConnection(string connectionString, SqlCredential sqlCredentials)
  {
    _connection = new SqlConnection(connectionString, sqlCredentials);

    Credential = sqlCredentials;
    ConnectionString = connectionString;
  }

  public string GetSource()
  {
    return _connection.DataSource;
  }

  /// <summary>
  /// Rows are produced lazily: the connection opens only when enumeration starts, and closes when
  /// it ends or the enumerator is disposed. Callers that run other commands in between should
  /// materialize the rows with ToArray first.
  /// </summary>
  public IEnumerable<Dictionary<string, object>> ExecuteReader(string sql, Dictionary<string, string> parameters)
  {
    using (DbCommand cmd = CreateCommand(_connection, sql, parameters))
    {
      _connection.Open();
      try
      {
        using (DbDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            yield return Map(reader);
          }
        }
      }
      finally
      {
        _connection.Close();
      }
    }
  }

  public void ExecuteNonQuery(string sql, Dictionary<string, string> parameters)
  {
    using (DbCommand cmd = CreateCommand(_connection, sql, parameters))
    {
      _connection.Open();
      try
      {
        cmd.ExecuteNonQuery();
      }
      finally
      {
        _connection.Close();
      }
    }
  }

  public void ExecuteNonQuery(string sql)
  {
    ExecuteNonQuery(sql, new Dictionary<string, string>());
  }

  public object ExecuteScalar(string sql, Dictionary<string, string> parameters)
  {
    using (DbCommand cmd = CreateCommand(_connection, sql, parameters))
    {
      _connection.Open();
      try
      {
        return cmd.ExecuteScalar();
      }
      finally
      {
        _connection.Close();
      }
    }
  }

  public string ConnectionString { get; }
  public SqlCredential? Credential { get; }

  private static DbCommand CreateCommand(DbConnection conn, string commandText, Dictionary<string, string> parameters)
  {
    // No need for transaction commands, because we don't allow them.
    DbCommand command = conn.CreateCommand();

    // Each command gets 300 seconds, five minutes, instead of the provider default.
    command.CommandTimeout = 300;
    command.CommandText = commandText;

    foreach (KeyValuePair<string, string> parameter in parameters)
    {
      DbParameter dbParameter = command.CreateParameter();

      // Keys come without the prefix, so the key Name binds to @Name in the SQL, and every value
      // is sent as a string.
      dbParameter.ParameterName = "@" + parameter.Key;
      dbParameter.Value = parameter.Value;

      command.Parameters.Add(dbParameter);
    }

    return command;
  }

  private static Dictionary<string, object> Map(IDataRecord reader)
  {
    Dictionary<string, object> row = new Dictionary<string, object>();

    for (int fieldIndex = 0; fieldIndex < reader.FieldCount; fieldIndex++)
    {
      // When two columns share a name, the later one overwrites the earlier. SQL NULL arrives as
      // DBNull.Value.
      row[reader.GetName(fieldIndex)] = reader[fieldIndex];
    }

    return row;
  }
}
