/*
 * A Microsoft SQL Server database, reached through the framework's SqlClient provider.
 */
using System.Data.SqlClient;
using PRIVITIA.Welfare.Common.Data.Configuration;

namespace PRIVITIA.Welfare.Common.Data.Sql;

public class SqlDatabase : Database
{
    public SqlDatabase(string connectionString, DatabaseConfiguration configuration)
        : base(connectionString, configuration, SqlClientFactory.Instance)
    {
    }
}
