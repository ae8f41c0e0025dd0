/*
 * Declares access to the stored settings of the one database named by DatabaseIdentifier. It
 * covers existence, reading and writing, the installation and application connection
 * configurations, settings for a new database, and creating a meta schema.
 */
using PRIVITIA.Welfare.Common.Data.Configuration;
using WE.Deploy.Entities;

namespace WE.Deploy.DAL;

public interface IDatabaseSettingsRepository
{
  string DatabaseIdentifier { get; }
  bool Exists();
  DatabaseSettings GetDatabaseSettings();
  DatabaseConfiguration GetInstallationDatabaseConfiguration();
  DatabaseConfiguration GetApplicationDatabaseConfiguration();
  DatabaseSettings GenerateDatabaseSettingsForCreationOfDatabase(string source, string? schema = null);
  void SetDatabaseSettings(DatabaseSettings databaseSettings);
  void CreateMetaSchema();
}
