/*
 * Creates a SQL Server database plus its installation and application users from settings produced
 * by a settings repository. Those settings are stored back only when a user was newly created.
 * Both static Create factories validate the connection arguments and the identifier. They then
 * pair a DatabaseRepository for the given server with a DatabaseSettingsRepository for the
 * identifier, domain and prefix. CreateDatabase returns true only when the database did not yet
 * exist and was created by this call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common;
using WE.Deploy.DAL;

namespace WE.Deploy.Actions
{
	public class CreateDatabaseAction : DatabaseActionBase
	{
		private readonly IDatabaseSettingsRepository _databaseSettingsRepository;

		public static CreateDatabaseAction Create(string databaseIdentifier, string sqlSource, string sqlUsername, string sqlPassword, string domain = "*", string prefix = "MIDETIX")
		{
			ValidateArgumentsAndDomain(sqlSource, sqlUsername, sqlPassword, domain);
			// The identifier must be one or more ASCII letters or digits: "Payroll2" passes, while
			// "pay-roll" or an empty string throws.
			var pattern = new Regex("^[a-zA-Z0-9]+$");
			if (!pattern.IsMatch(databaseIdentifier))
			{
				throw new ArgumentException("DatabaseIdentifier can only contains characters A-Z, a-z or 0-9.");
			}
			return new CreateDatabaseAction(new DatabaseRepository(new DatabaseConnection($"Server={sqlSource};", GetSqlCredentials(sqlUsername, sqlPassword))), DatabaseSettingsRepository.Create(databaseIdentifier, domain, prefix));
		}

		public static CreateDatabaseAction Create(string databaseIdentifier, QueryString arguments, string domain = "*", string prefix = "MIDETIX")
		{
			ValidateArgumentsAndDomain(arguments, domain);
			var pattern = new Regex("^[a-zA-Z0-9]+$");
			if (!pattern.IsMatch(databaseIdentifier))
			{
				throw new ArgumentException("DatabaseIdentifier can only contains characters A-Z, a-z or 0-9.");
			}
			var sqlSource = arguments[SqlSourceKey];
			return new CreateDatabaseAction(new DatabaseRepository(new DatabaseConnection($"Server={sqlSource};", GetSqlCredentials(arguments))), DatabaseSettingsRepository.Create(databaseIdentifier, domain, prefix));
		}
		public CreateDatabaseAction(IDatabaseRepository databaseRepository, IDatabaseSettingsRepository databaseSettingsRepository)
		{
			DatabaseRepository = databaseRepository;
			_databaseSettingsRepository = databaseSettingsRepository;
		}
		public bool CreateDatabase(DbSettings dbSettings = null, bool configReadCommittedSnapshot = false)
		{
			// This overload passes no roles and an empty schema, whereas the longer overload
			// defaults the schema to null.
			return CreateDatabase(dbSettings, null, null, string.Empty, configReadCommittedSnapshot);
		}
		public bool CreateDatabase(DbSettings dbSettings, IEnumerable<string> databaseInstallationUserRoles, IEnumerable<string> databaseApplicationUserRoles, string schema = null, bool configReadCommittedSnapshot = false)
		{
			var returnValue = false;

			var currentDatabaseSettings = _databaseSettingsRepository.GenerateDatabaseSettingsForCreationOfDatabase(DatabaseRepository.GetSource(), schema);

			// If the generated settings name a different server than this connection, ignoring
			// case, nothing is created and false is returned.
			if (!string.Equals(currentDatabaseSettings.Source, DatabaseRepository.GetSource(), StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			if (!DatabaseRepository.CheckIfDatabaseExists(currentDatabaseSettings.Name))
			{
				// For a new database, logins with the planned user names are removed before the
				// database is created.
				RemoveLogin(currentDatabaseSettings.InstallationUser);
				RemoveLogin(currentDatabaseSettings.ApplicationUser);
				DatabaseRepository.CreateDatabase(currentDatabaseSettings.Name, dbSettings);
				returnValue = true;
			}

			var anyChanged = false;

			// anyChanged is threaded through both calls, so a user created in either step turns it
			// true. Users that already exist only get roles added, and only when roles are given.
			anyChanged = CreateInstallationUser(currentDatabaseSettings.Name, currentDatabaseSettings.InstallationUser, currentDatabaseSettings.InstallationPassword, databaseInstallationUserRoles, currentDatabaseSettings.Schema, anyChanged);
			anyChanged = CreateApplicationUser(currentDatabaseSettings.Name, currentDatabaseSettings.ApplicationUser, currentDatabaseSettings.ApplicationPassword, databaseApplicationUserRoles, currentDatabaseSettings.Schema, anyChanged);

			// Settings are written back only when a user was created, so nothing is saved when
			// both users already existed.
			if (anyChanged)
			{
				_databaseSettingsRepository.SetDatabaseSettings(currentDatabaseSettings);
			}

			if (configReadCommittedSnapshot)
			{
				DatabaseRepository.SetReadCommittedSnapshot(currentDatabaseSettings.Name);
			}
			
			return returnValue;
		}

		private bool CreateInstallationUser(string databaseName, string user, string password, IEnumerable<string> roles, string schema, bool isChanged)
		{
			if (!DatabaseRepository.CheckIfUserExists(user))
			{
				DatabaseRepository.CreateInstallationUser(databaseName, user, password, roles, schema);
				isChanged = true;
			}
			else if (roles != null)
			{
				DatabaseRepository.CreateRoles(databaseName, user, roles.ToArray());
			}

			return isChanged;
		}

		private bool CreateApplicationUser(string databaseName, string user, string password, IEnumerable<string> roles, string schema, bool isChanged)
		{
			if (!DatabaseRepository.CheckIfUserExists(user))
			{
				DatabaseRepository.CreateApplicationUser(databaseName, user, password, roles, schema);
				isChanged = true;
			}
			else if (roles != null)
			{
				DatabaseRepository.CreateRoles(databaseName, user, roles.ToArray());
			}
			// Application users are granted VIEW DEFINITION and EXECUTE on every run, whether they
			// were created now or already present.
			DatabaseRepository.GrantAccess(databaseName, user, "VIEW DEFINITION");
			DatabaseRepository.GrantAccess(databaseName, user, "EXECUTE");

			return isChanged;
		}

		private void RemoveLogin(string user)
		{
			if (DatabaseRepository.CheckIfUserExists(user))
			{
				DatabaseRepository.RemoveLogin(user);
			}
		}
		/// <summary>
		/// Creation is wanted exactly when the inherited argument check passes.
		/// </summary>
		public static bool ShouldCreateDatabase(QueryString arguments)
		{
			return ValidateArguments(arguments);
		}
	}
}
