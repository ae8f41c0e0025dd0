/*
 * Declares server-level and database-level administration: existence checks, creating, renaming,
 * removing and dropping databases, logins, users, roles, schemas, the recovery model and
 * read-committed snapshot.
 */
using System.Collections.Generic;
using WE.Deploy.Entities;

namespace WE.Deploy.DAL;

public interface IDatabaseRepository
{
  string GetSource();
  bool CheckIfDatabaseExists(string database);
  void CreateDatabase(string database, DbSettings? dbSettings = null);
  int GetTableCount(string database);
  void RemoveDatabase(string database);
  void RenameDatabase(string oldDatabaseName, string newDatabaseName);
  /// <summary>
  /// Unlike UserExists, this check takes no database name.
  /// </summary>
  bool CheckIfUserExists(string user);
  bool UserExists(string database, string user);
  void CreateInstallationUser(string database, string user, string password, IEnumerable<string>? roles = null, string? schema = null);
  void CreateApplicationUser(string database, string user, string password, IEnumerable<string>? roles = null, string? schema = null);
  void AddApplicationUser(string database, string user, IEnumerable<string>? roles = null, string? defaultSchema = null);
  void CreateUser(string database, string user, string password, string? defaultSchema = null);
  bool CheckIfSchemaExists(string database, string schema);
  void SetDefaultSchema(string database, string defaultSchema, string user);
  void GrantAccess(string database, string user, string access);
  /// <summary>
  /// roles is a params array, so callers may list roles directly or pass none at all.
  /// </summary>
  void AddRoles(string database, string user, params string[] roles);
  void CreateRoles(string database, string user, params string[] roles);
  void RemoveLogin(string user);
  void DropDatabase(string database);
  void SetRecoveryModel(string database, DatabaseRecoveryModel recoveryModel);
  void SetReadCommittedSnapshot(string database);
}
