/*
 * Removes SQL databases and logins through a database repository, checking for the target first so
 * each method returns false, rather than acting, when it is absent.
 */
using WE.Deploy.DAL;
using PRIVITIA.Welfare.Common;

namespace WE.Deploy.Actions
{
    public class RemoveDatabaseAction : DatabaseActionBase
    {
        /// <summary>
        /// Validates the arguments and domain, then connects to the server named by the SQL source
        /// argument using credentials read from the same arguments.
        /// </summary>
        public static RemoveDatabaseAction Create(QueryString arguments, string domain = "*")
        {
            ValidateArgumentsAndDomain(arguments, domain);
            string sqlSource = arguments[SqlSourceKey];
            var databaseRepository = new DatabaseRepository(new DatabaseConnection("Server=" + sqlSource + ";", GetSqlCredentials(arguments)));
            return new RemoveDatabaseAction(databaseRepository);
        }

        public RemoveDatabaseAction(IDatabaseRepository databaseRepository)
        {
            DatabaseRepository = databaseRepository;
        }

        /// <summary>
        /// Drops the database only if it exists and has zero tables; a database with any table is
        /// kept and false is returned.
        /// </summary>
        public bool RemoveEmptyDatabase(string database)
        {
            if (DatabaseRepository.CheckIfDatabaseExists(database)
            && DatabaseRepository.GetTableCount(database) == 0)
            {
                RemoveDatabase(database);
                return true;
            }
            return false;
        }

        public bool RemoveDatabase(string database)
        {
            if (DatabaseRepository.CheckIfDatabaseExists(database))
            {
                DatabaseRepository.RemoveDatabase(database);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Existence is checked with CheckIfUserExists before the login is removed.
        /// </summary>
        public bool RemoveLogin(string user)
        {
            if (DatabaseRepository.CheckIfUserExists(user))
            {
                DatabaseRepository.RemoveLogin(user);
                return true;
            }
            return false;
        }
    }
}
