/*
 * Removes databases and database users that are listed in a text file shipped in the installation
 * package, and reports failure only after every entry has been tried. The constructor reads and
 * parses the list once, so ShouldBeAdded and Run both work on that same snapshot. Run expands
 * names that contain domain placeholders once per configured domain. For each resulting name,
 * DeleteDatabaseObject opens an admin connection to every server that GetDatabaseConfigurations
 * returns. A failed delete only marks the run as failed, while connection and configuration errors
 * are thrown at once and stop the remaining entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class DeleteObseleteDatabaseObjectsAction : BaseAction, IAction
    {
        /// <summary>
        /// Entries parsed from the package list. It is empty when there is no package or no list
        /// file, and then ShouldBeAdded returns false.
        /// </summary>
        private readonly List<DatabaseObject> _obseleteDatabaseObjects;

        public string Description => "Deleting obsolete databases and database users";

        public DeleteObseleteDatabaseObjectsAction(IInstallContext installContext)
            : base(installContext)
        {
            _obseleteDatabaseObjects = GetObseleteDatabaseObjects(InstallContext);
        }

        public bool ShouldBeAdded()
        {
            return _obseleteDatabaseObjects.Any();
        }

        protected override void Run()
        {
            // Tracks failures so that every entry is still attempted; the exception is thrown only
            // after the loop.
            var allObjectsDeleted = true;
            foreach (var obseleteDatabaseObject in _obseleteDatabaseObjects)
            {
                // A name with a placeholder is never deleted literally. It becomes one name per
                // domain, so with domains A and B two deletions run, each against that domain's
                // servers. With no domain names configured, nothing is deleted for this entry.
                if (ContainsAnyKey(obseleteDatabaseObject.Name))
                {
                    foreach (var domainName in InstallationParameters.DomainNames)
                    {
                        var databaseObjectName = ReplaceKeys(obseleteDatabaseObject.Name, domainName);
                        if (!DeleteDatabaseObject(databaseObjectName, obseleteDatabaseObject.Type, domainName))
                        {
                            allObjectsDeleted = false;
                        }
                    }
                    
                    // Skips the plain deletion below, which would otherwise try the name with the
                    // placeholder still in it.
                    continue;
                }
                // Plain names use only the global configuration, because no domain is passed.
                if (!DeleteDatabaseObject(obseleteDatabaseObject.Name, obseleteDatabaseObject.Type))
                {
                    allObjectsDeleted = false;
                }
            }
            if (!allObjectsDeleted)
            {
                throw new ActionException("Failed to delete databases and database users!");
            }
        }

        /// <summary>
        /// Deletes one object on each server returned for the domain. It returns false if any
        /// server reports an error or the type is neither Database nor User. Errors outside the
        /// inner catch, such as creating the connection manager, reading configuration or an
        /// unopened connection, are rethrown wrapped in an ActionException, which stops the
        /// caller's loop.
        /// </summary>
        private bool DeleteDatabaseObject(string name, DatabaseObjectType type, string domainName = null)
        {
            try
            {
                bool returnValue = true;
                foreach (var config in GetDatabaseConfigurations(domainName))
                {
                    using (var connectionManager = InstallContext.DatabaseConnectionFactory.CreateConnectionManager(config.Host, config.AdminLogin, config.AdminPassword))
                    {
                        if (connectionManager.State == ConnectionState.Open)
                        {
                            try
                            {
                                switch (type)
                                {
                                    case DatabaseObjectType.Database:
                                        // Success is logged only when the call returns true; a
                                        // false result is not counted as a failure.
                                        if (connectionManager.DeleteDatabaseIfExist(name))
                                        {
                                            Log.TraceMsg(LogEventType.Information, "Successfully deleted " + type.ToString().ToLower() + " " + name + "!");
                                        }
                                        break;
                                    case DatabaseObjectType.User:
                                        if (connectionManager.DeleteUserIfExist(name))
                                        {
                                            Log.TraceMsg(LogEventType.Information, "Successfully deleted " + type.ToString().ToLower() + " " + name + "!");
                                        }
                                        break;
                                    // Reached for DatabaseObjectType.None, which is what an
                                    // unrecognized type text in the list parses to.
                                    default:
                                        Log.TraceMsg(LogEventType.Error, $"Invalid database object type {type} for object {name}!");
                                        returnValue = false;
                                        break;
                                }
                            }
                            catch (Exception exception)
                            {
                                Log.TraceMsg(LogEventType.Warning, "Failed to delete " + type.ToString().ToLower() + " " + name + "!", exception);
                                returnValue = false;
                            }
                        }
                        else
                        {
                            // Thrown inside the outer try, so it reaches the caller wrapped in a
                            // second ActionException.
                            throw new ActionException("Sql connection not open when trying to delete " + type.ToString().ToLower() + " " + name + "!");
                        }
                    }
                }
                return returnValue;                
            }
            catch (Exception e)
            {
                throw new ActionException("Failed to delete " + type.ToString().ToLower() + " " + name + "!", e);
            }
        }

        /// <summary>
        /// Builds the admin connections to use. The global one, read with the "*" domain, is always
        /// included. For a non-blank domain, a second one is built from that domain's settings and
        /// added only when its host, login or password differs from the global values. Example: the
        /// same host and login with another password gives two entries, so the deletion is tried
        /// twice on that host.
        /// </summary>
        private IEnumerable<DatabaseConfiguration> GetDatabaseConfigurations(string domainName = null)
        {
            var sqlHost = InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, "*", SubSystem.Configuration, "DatabaseConnect");
            var databaseLoginUser = InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, "*", SubSystem.Configuration, "SystemDbUser");
            var databaseLoginPwd = InstallContext.GetPasswordWithGlobalFallback("*", SubSystem.Configuration, "SystemDbUserPwd", databaseLoginUser);
            var configurations = new List<DatabaseConfiguration>
            {
                new DatabaseConfiguration
                {         
                    Host = sqlHost,
                    AdminLogin = databaseLoginUser,
                    AdminPassword = databaseLoginPwd,
                }
            };
            if (String.IsNullOrWhiteSpace(domainName))
            {
                return configurations;
            }
            sqlHost = InstallationParametersUtil.GetWithGlobalFallback(InstallationParameters, domainName, "DatabaseConnect");
            databaseLoginUser = InstallationParametersUtil.GetWithGlobalFallback(InstallationParameters, domainName, "SystemDbUser");
            databaseLoginPwd = InstallContext.GetPasswordWithGlobalFallback(domainName, "SystemDbUserPwd", databaseLoginUser);
            // The comparison is ordinal and case-sensitive; identical values add no entry, so the
            // object is not deleted twice with the same settings.
            if (!configurations.First().Host.Equals(sqlHost) ||
                !configurations.First().AdminLogin.Equals(databaseLoginUser) ||
                !configurations.First().AdminPassword.Equals(databaseLoginPwd))
            {
                configurations.Add(
                    new DatabaseConfiguration
                    {
                        Host = sqlHost,
                        AdminLogin = databaseLoginUser,
                        AdminPassword = databaseLoginPwd
                    }
                );
            }
            
            return configurations;
        }

        /// <summary>
        /// Reads DatabaseObjectsToBeDeleted.txt from the package's PreInstaller/install/temp folder
        /// and keeps only the rows ValidRow accepts, in file order. Duplicate rows are kept and
        /// deleted again.
        /// </summary>
        private static List<DatabaseObject> GetObseleteDatabaseObjects(IInstallContext installContext)
        {
            var databaseObjects = new List<DatabaseObject>();
            if (!installContext.HasPackage()) return databaseObjects;
            var uri = new Uri(Path.Combine(installContext.Package, "PreInstaller", "install", "temp", "DatabaseObjectsToBeDeleted.txt"));
            if (uri.Exists())
            {
                using (var stream = uri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var reader = new StreamReader(stream, Encoding.Default))
                {
                    while (reader.Peek() >= 0)
                    {
                        var databaseObject = reader.ReadLine();
                        if (String.IsNullOrWhiteSpace(databaseObject))
                            continue;
                        if (ValidRow(databaseObject))
                            databaseObjects.Add(GetObseleteDatabaseObject(databaseObject.Trim()));
                    }
                }
            }
            return databaseObjects;
        }

        /// <summary>
        /// After trimming, rejects rows starting with # or // and rows without a semicolon, which
        /// GetObseleteDatabaseObject needs to find a second field.
        /// </summary>
        private static bool ValidRow(string row)
        {
            var databaseObject = row.Trim();
            return !databaseObject.StartsWith("#") && !databaseObject.StartsWith("//") && databaseObject.Contains(";");
        }

        /// <summary>
        /// The row format is name;type. For example, " OldDb ; database " gives Name OldDb and Type
        /// Database; fields after the second are ignored.
        /// </summary>
        private static DatabaseObject GetObseleteDatabaseObject(string rowToParse)
        {
            var separatedRowToParse = rowToParse.Split(';');
            return new DatabaseObject
            {
                Name = separatedRowToParse[0].Trim(),
                Type = ParseDatabaseObjectType(separatedRowToParse[1].Trim())
            };
        }

        /// <summary>
        /// Parsing ignores case, so user and USER both give User. Anything that does not parse maps
        /// to None, which later fails in DeleteDatabaseObject.
        /// </summary>
        private static DatabaseObjectType ParseDatabaseObjectType(string type)
        {
            if (!Enum.TryParse(type, true, out DatabaseObjectType result))
            {
                return DatabaseObjectType.None;
            }
            return result;
        }

        /// <summary>
        /// Placeholders are matched with their brackets and without regard to case, so [TSS_DOMAIN]
        /// also counts.
        /// </summary>
        private static bool ContainsAnyKey(string databaseObjectName)
        {
            return ContainsKey(databaseObjectName, "[tss_domain]") ||
                ContainsKey(databaseObjectName, "[meta_domain]") ||
                ContainsKey(databaseObjectName, "[customer_name]");
        }

        private static bool ContainsKey(string databaseObjectName, string key)
        {
            return databaseObjectName.Contains(key, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Resolves the meta domain and customer name for the given domain on every call, then
        /// passes them with the domain name to ReplaceKeyWords for substitution into the entry's
        /// name.
        /// </summary>
        private string ReplaceKeys(string databaseObjectName, string domainName)
        {
            var replaceKeys = new Dictionary<string, string>
            {
                { "tss_domain", domainName },
                { "meta_domain", InstallationParametersUtil.GetMetaDomain(InstallationParameters, domainName) },
                { "customer_name", InstallContext.GetCustomerName(domainName) }
            };
            return databaseObjectName.ReplaceKeyWords(replaceKeys);
        }
    }
}
