/*
 * Base for SQL database managers that run commands over a DbConnection supplied by the caller.
 * Parameters are built from the public properties of an argument object, and rows come back lazily
 * as dictionaries keyed by column name. GetDatabaseVersion reads the newest version row through
 * Connect(false). SqlDatabaseConnection wraps an open connection and routes its calls back through
 * the manager's ExecuteNonQuery and ExecuteReader. Subclasses supply Connect and
 * CheckIfDatabaseExists.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using WE.Deploy.Interfaces;
using System.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.DatabaseManager
{
	public abstract class SqlDatabaseManager : Kz1Svr0DatabaseManager, IDatabaseManager
	{
		private readonly bool _runKz1Srv;

		/// <summary>
		/// Checks if Database already exists.
		/// </summary>
		public abstract bool CheckIfDatabaseExists();

		/// <summary>
		/// Connects to the database.
		/// </summary>
		/// <returns>Channel to the database.</returns>
		public abstract IDatabaseConnection Connect(bool admin);

		protected SqlDatabaseManager(InstallContext installContext, SubSystemParameters parameters, IConfigurationFile cfg, DatabaseConfiguration databaseConfiguration, bool runKz1Srv)
			: base(installContext, parameters, cfg, databaseConfiguration)
		{
			_runKz1Srv = runKz1Srv;
		}

        /// <summary>
        /// Looks in product version table to get the database version.
        /// </summary>
        public override string GetDatabaseVersion()
        {
            if (_runKz1Srv)
            {
                base.GetDatabaseVersion();
            }
            // Rows are ordered by UPDDAT and then UPDTID, both descending, so the newest entry
            // comes first; the table name is inserted as plain text.
            var sqlQuery = string.Format(
                "SELECT STATUS FROM {0} WHERE FUNKTION = 'VERSION' ORDER BY UPDDAT DESC, UPDTID DESC", Parameters.ProductInfoTable);
            string version;
            using (var conn = Connect(false))
            {
                // FirstOrDefault must run inside the using block, because ExecuteReader is lazy
                // and needs the connection while it reads. With no rows, the method returns an
                // empty string.
                version = conn.ExecuteReader(sqlQuery).Select(row => (string) row["STATUS"]).FirstOrDefault();
            }
            return version ?? string.Empty;
        }

        protected virtual int ExecuteNonQuery(DbConnection conn, string commandText, object args = null)
        {
            using (var cmd = CreateCommand(conn, commandText, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// As an iterator, this sends nothing until enumeration starts, and it keeps the command
        /// and reader open until enumeration ends or is disposed.
        /// </summary>
        protected virtual IEnumerable<Dictionary<string, object>> ExecuteReader(DbConnection conn, string commandText, object args = null)
        {
            using (var cmd = CreateCommand(conn, commandText, args))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return Map(reader);
                    }
                }
            }
        }

        private static DbCommand CreateCommand(DbConnection conn, string commandText, object args)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = commandText;
            // Allows each statement up to 300 seconds.
            cmd.CommandTimeout = 300;

            if (args != null)
            {
                // Each readable property becomes a parameter named @ plus the property name, so
                // new { Name = login } fills @Name.
                foreach (var pi in args.GetType().GetProperties().Where(p => p.CanRead))
                {
                    var p = cmd.CreateParameter();
                    p.ParameterName = $"@{pi.Name}";
                    p.Value = pi.GetValue(args, null);
                    cmd.Parameters.Add(p);
                }
            }

            return cmd;
        }

        /// <summary>
        /// Keys are column names; if two columns share a name, the later value wins. Database nulls
        /// are stored as DBNull.Value.
        /// </summary>
        private static Dictionary<string, object> Map(IDataRecord reader)
        {
            var dict = new Dictionary<string, object>();
            for (var i = 0; i < reader.FieldCount; i++)
            {
                dict[reader.GetName(i)] = reader[i];
            }
            return dict;
        }

        protected class SqlDatabaseConnection : IDatabaseConnection
        {
            private readonly SqlDatabaseManager _manager;
            private readonly DbConnection _connection;

            public SqlDatabaseConnection(SqlDatabaseManager manager, DbConnection connection)
            {
                _manager = manager;
                _connection = connection;
            }

            public void Dispose()
            {
                _connection?.Dispose();
            }

            public int ExecuteNonQuery(string query, object args = null)
            {
                return _manager.ExecuteNonQuery(_connection, query, args);
            }

            /// <summary>
            /// The result is lazy, so it must be enumerated before this connection is disposed.
            /// </summary>
            public IEnumerable<Dictionary<string, object>> ExecuteReader(string query, object args = null)
            {
                return _manager.ExecuteReader(_connection, query, args);
            }
        }
    }
}
