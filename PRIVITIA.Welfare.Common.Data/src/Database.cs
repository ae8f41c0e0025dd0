/*
 * The base of a configured database: it makes connections of its provider from the connection
 * string and runs commands on them. A command outside a transaction gets a connection of its own,
 * which ExecuteNonQuery closes when done and ExecuteReader closes together with the reader; a
 * command inside a Transaction runs on that transaction's connection. Parameters may come from
 * another provider's classes: each command gets copies made by its own provider.
 */
using System.Data;
using System.Data.Common;
using PRIVITIA.Welfare.Common.Data.Configuration;

namespace PRIVITIA.Welfare.Common.Data;

public abstract class Database
{
    private readonly DbProviderFactory _providerFactory;

    protected Database(string connectionString, DatabaseConfiguration configuration, DbProviderFactory providerFactory)
    {
        ConnectionString = connectionString;
        Configuration = configuration;
        _providerFactory = providerFactory;
    }

    public string ConnectionString { get; }

    public DatabaseConfiguration Configuration { get; }

    /// <summary>
    /// A new, still closed connection to this database.
    /// </summary>
    public Connection CreateConnection()
    {
        var connection = _providerFactory.CreateConnection();
        connection.ConnectionString = ConnectionString;
        return new Connection(connection);
    }

    /// <summary>
    /// Runs the command on a connection of its own; closing the reader closes that connection.
    /// </summary>
    public IDataReader ExecuteReader(CommandType commandType, string commandText)
    {
        var connection = CreateConnection();
        try
        {
            connection.Open();
            var command = CreateCommand(connection.Conn, null, commandType, commandText, null);
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }
        catch
        {
            connection.Dispose();
            throw;
        }
    }

    public int ExecuteNonQuery(CommandType commandType, string commandText, params IDataParameter[] parameters)
    {
        using (var connection = CreateConnection())
        {
            connection.Open();
            using (var command = CreateCommand(connection.Conn, null, commandType, commandText, null))
            {
                return ExecuteNonQuery(command, parameters);
            }
        }
    }

    public int ExecuteNonQuery(Transaction transaction, CommandType commandType, string commandText)
    {
        return ExecuteNonQuery(transaction, commandType, commandText, null);
    }

    /// <param name="commandTimeout">Seconds to wait for the command before it fails.</param>
    public int ExecuteNonQuery(Transaction transaction, CommandType commandType, string commandText, int commandTimeout)
    {
        return ExecuteNonQuery(transaction, commandType, commandText, (int?)commandTimeout);
    }

    private int ExecuteNonQuery(Transaction transaction, CommandType commandType, string commandText, int? commandTimeout)
    {
        using (var command = CreateCommand(transaction.Connection.Conn, (DbTransaction)transaction.DbTransaction, commandType, commandText, commandTimeout))
        {
            return command.ExecuteNonQuery();
        }
    }

    private static DbCommand CreateCommand(DbConnection connection, DbTransaction transaction, CommandType commandType, string commandText, int? commandTimeout)
    {
        var command = connection.CreateCommand();
        command.CommandType = commandType;
        command.CommandText = commandText;
        command.Transaction = transaction;
        if (commandTimeout.HasValue)
        {
            command.CommandTimeout = commandTimeout.Value;
        }
        return command;
    }

    /// <summary>
    /// Runs the command with copies of the parameters, so the callers' objects may be of any
    /// provider and be used again; values the command gives back are copied to them.
    /// </summary>
    private static int ExecuteNonQuery(DbCommand command, IDataParameter[] parameters)
    {
        parameters = parameters ?? new IDataParameter[0];
        var copies = new DbParameter[parameters.Length];
        for (var i = 0; i < parameters.Length; i++)
        {
            copies[i] = command.CreateParameter();
            copies[i].ParameterName = parameters[i].ParameterName;
            copies[i].DbType = parameters[i].DbType;
            copies[i].Direction = parameters[i].Direction;
            copies[i].Value = parameters[i].Value ?? System.DBNull.Value;
            if (parameters[i] is IDbDataParameter sized && sized.Size != 0)
            {
                copies[i].Size = sized.Size;
            }
            command.Parameters.Add(copies[i]);
        }

        var result = command.ExecuteNonQuery();
        for (var i = 0; i < parameters.Length; i++)
        {
            if (parameters[i].Direction != ParameterDirection.Input)
            {
                parameters[i].Value = copies[i].Value;
            }
        }
        return result;
    }
}
