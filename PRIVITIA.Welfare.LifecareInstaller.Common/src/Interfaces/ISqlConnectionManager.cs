using System;
using System.Collections.Generic;
using System.Data;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces
{
    public interface ISqlConnectionManager : IDisposable
    {
        ConnectionState State { get; }

        bool Open();

        bool Close();

        /// <summary>
        /// Executes a query and returns the database response as a sequence of dictionaries, each dictionary represents a row, and each dictionary has a name/value combination, where the name represents the column name and the value represents the column value
        /// </summary>
        /// <param name="command">SQL command</param>
        /// <param name="commandTimeout">Command timeout, in seconds. -1 == never timeout (Default = 30 seconds used, when value isn't set)</param>
        IEnumerable<Dictionary<string, object>> ExecuteReader(string command, int commandTimeout = -1);

        /// <summary>
        /// Executes a query with the given parameter values and returns the database response as ExecuteReader(command, commandTimeout) does
        /// </summary>
        /// <param name="command">SQL command</param>
        /// <param name="parameters">Parameter names (e.g. @name) and their values</param>
        /// <param name="commandTimeout">Command timeout, in seconds. -1 == never timeout (Default = 30 seconds used, when value isn't set)</param>
        IEnumerable<Dictionary<string, object>> ExecuteReader(string command, IDictionary<string, object> parameters, int commandTimeout = -1);
        
        /// <summary>
        /// Executes a query and returns the result as an affected row count
        /// </summary>
        /// <param name="command">SQL command</param>
        /// <param name="commandTimeout">Command timeout, in seconds. -1 == never timeout (Default = 30 seconds used, when value isn't set)</param>
        int ExecuteNonQuery(string command, int commandTimeout = -1);

        /// <summary>
        /// Executes the query, and returns the scalar result.
        /// </summary>
        /// <param name="command">SQL command text</param>
        /// <param name="commandTimeout">Command timeout, in seconds. -1 == never timeout (Default = 30 seconds used, when value isn't set)</param>
        object ExecuteScalar(string command, int commandTimeout = -1);
        
        int ChangePassword(string user, string password);

        string SelectCollation();

        bool DatabaseExist(string name);

        bool UserExist(string name);

        void DeleteDatabase(string name);

        bool DeleteDatabaseIfExist(string name);
        
        void DeleteUser(string name);

        bool DeleteUserIfExist(string name);

        SqlDatabaseServerInformation SelectServerInformation();
    }
}
