/*
 * Records the installed package's build, level and public version, the manifest creation time, and
 * OS and database-server details as non-versioned values in the system domain's configuration
 * store. On update packages it then prunes host entries that are no longer configured. Run takes
 * one of two paths: the PaaS path writes only the current public version and level, while the full
 * path writes a per-host timestamped history entry, current values and server details. Both paths
 * retry once after importing their meta-key schema if the first write throws. Database details
 * come from an admin connection to each distinct database host.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1; // State and ConfigurationValueType of IConfigurationWriter
using PRIVITIA.Welfare.Common.Lang;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class AddBuildInformationAction : BaseAction, IAction
    {
        /// <summary>
        /// Fixed at construction; when true, Run writes only the PaaS values and skips both the
        /// history and the pruning.
        /// </summary>
        private readonly bool _paas;

        /// <summary>
        /// Number of history entries CleanExpectedHost keeps per configured host, newest first by
        /// entry name; a negative value turns that trim off.
        /// </summary>
        private readonly int _installationHistoryMaxCount = -1;

        /// <summary>
        /// Imported only after a full write has failed once. Each pipe-separated line declares a
        /// key pattern, its value type and further fields read by the meta command processor; *
        /// matches one segment, such as the host and timestamp in the history keys.
        /// </summary>
        private const string MetaSchema =
@"AddMetaKey|LifecareInstaller.Installation.*|Node|Internal|Global|1
AddMetaKey|LifecareInstaller.Installation.*.*.Build|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Installation.*.*.Level|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Installation.*.*.Merged|Bool|Internal|Global|1
AddMetaKey|LifecareInstaller.Installation.Company|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Installation.Current.Build|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Installation.Current.PublicVersion|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Installation.Current.Level|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Installation.Manifest.Created|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Server.*.OS.Name|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Server.*.OS.Version|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Server.*.DB.Name|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Server.*.DB.Version|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Server.*.DB.Edition|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Server.*.DB.Level|String|Internal|Global|1
";
        /// <summary>
        /// Covers only the two current keys that AddPaasInfoToMeta writes.
        /// </summary>
        private const string MetaSchemaPaas =
@"AddMetaKey|LifecareInstaller.Installation.Current.PublicVersion|String|Internal|Global|1
AddMetaKey|LifecareInstaller.Installation.Current.Level|String|Internal|Global|1
";

        public AddBuildInformationAction(IInstallContext installContext, bool paas) : base(installContext)
        {
            _paas = paas;
        }

        public string Description => "Update installation history";

        /// <summary>
        /// Always true; because it is declared with new, it hides any base member of the same name
        /// and is reached only through this type.
        /// </summary>
        public new bool ShouldBeAdded()
        {
            return true;
        }

        /// <summary>
        /// The PaaS path returns before the history write and the pruning, so pruning only ever
        /// follows a full history write.
        /// </summary>
        protected override void Run()
        {
            if (_paas)
            {
                AddPaasInfo();
                return;
            }

            AddInstallationHistory();
            CleanInstallationHistory();
        }

        /// <summary>
        /// Pruning needs an update package and this server holding the TssAdm role, so on a fresh
        /// install or on other servers existing entries are left untouched.
        /// </summary>
        private bool ShouldCleanInstallationHistory()
        {
            return InstallContext.PackageInformation.IsUpdatePackage() && InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.TssAdm);
        }

        private void CleanInstallationHistory()
        {
            if (!ShouldCleanInstallationHistory())
            {
                return;
            }

            var reader = InstallContext.ConfigurationManager.GetReader(ConfigurationManager.SystemDomainId);
            var writer = InstallContext.ConfigurationManager.GetWriter(ConfigurationManager.SystemDomainId);

            // The configured host names are the ones whose entries survive; every other child
            // under the two roots is a candidate for removal.
            var installHostKeys = GetChildKeys(reader, "LifecareInstaller.Configuration.Hosts");

            // Current, Company, Manifest and Hosts sit beside the host nodes under the installation
            // root but are not hosts, so they are excluded from the walk.
            CleanMetaKeys(reader, writer, "LifecareInstaller.Installation", installHostKeys, "Current", "Company", "Manifest", "Hosts");
            CleanMetaKeys(reader, writer, "LifecareInstaller.Server", installHostKeys);
        }

        private void AddPaasInfo()
        {
            try
            {
                AddPaasInfoToMeta();
            }
            catch (Exception ex)
            {
                // The first exception is discarded, the schema is imported, and the write is tried
                // once more; a second failure propagates to the caller.
                ImportMetaSchema(MetaSchemaPaas);
                AddPaasInfoToMeta();
            }
        }

        private void AddInstallationHistory()
        {
            try
            {
                AddInfoToMeta();
            }
            catch (Exception ex)
            {
                // Same retry pattern as AddPaasInfo, using the full schema.
                ImportMetaSchema(MetaSchema);
                AddInfoToMeta();
            }
        }

        private void AddPaasInfoToMeta()
        {
            // Nothing is written when the package level contains 999300 or when OnlyClassic
            // reports true for the installation parameters.
            if (!InstallContext.PackageInformation.Level.Contains("999300") &&
                !InstallationParametersUtil.OnlyClassic(InstallContext.InstallationParameters))
            {
                IConfigurationWriter metaWriter = InstallContext.ConfigurationManager.GetWriter(
                        InstallContext.ConfigurationManager.SystemDomain.DomainId);

                AddInfo(metaWriter, "LifecareInstaller.Installation.Current", "PublicVersion",
                    InstallContext.PackageInformation.PublicVersion);
                AddInfo(metaWriter, "LifecareInstaller.Installation.Current", "Level",
                    InstallContext.PackageInformation.Level);

                metaWriter.Flush();
            }
        }

        private void AddInfoToMeta()
        {
            // The yyyyMMdd_HHmm format gives an eight-digit date, an underscore and a four-digit
            // time. Lexical order therefore matches chronological order, and two runs on the same
            // host within one minute write to the same history node.
            string timestamp = DateTime.Now.ToString(@"yyyyMMdd_HHmm");
            // Passing the server name through SafeKey gives the host segment. The same call is
            // made on database machine names below, so both can be compared.
            string safeKeyServer = ConfigurationItem.SafeKey(InstallationParametersUtil.GetThisServer(InstallContext.InstallationParameters));

            IConfigurationWriter metaWriter = InstallContext.ConfigurationManager.GetWriter(
                InstallContext.ConfigurationManager.SystemDomain.DomainId);

            // The per-run history entry is written even for a 999300 level, unlike the block
            // below, but it is skipped when only classic is installed.
            if (!InstallationParametersUtil.OnlyClassic(InstallContext.InstallationParameters))
            {
                AddInfo(metaWriter, @"LifecareInstaller.Installation.{0}.{1}".Put(safeKeyServer, timestamp), "Build",
                    InstallContext.PackageInformation.Build);
                AddInfo(metaWriter, @"LifecareInstaller.Installation.{0}.{1}".Put(safeKeyServer, timestamp), "Level",
                    InstallContext.PackageInformation.Level);
            }

            // Company, current values, manifest and all server details are written only when the
            // level does not contain 999300.
            if (!InstallContext.PackageInformation.Level.Contains("999300"))
            {
                AddInfo(metaWriter, "LifecareInstaller.Installation", "Company", "ExampleVendor");

                if (!InstallationParametersUtil.OnlyClassic(InstallContext.InstallationParameters))
                {
                    AddInfo(metaWriter, @"LifecareInstaller.Installation.Current", "Build",
                        InstallContext.PackageInformation.Build);
                    AddInfo(metaWriter, @"LifecareInstaller.Installation.Current", "PublicVersion",
                        InstallContext.PackageInformation.PublicVersion);
                    AddInfo(metaWriter, @"LifecareInstaller.Installation.Current", "Level",
                        InstallContext.PackageInformation.Level);
                }

                // The manifest is stored through InstallationRepository and its creation time
                // recorded only when Created is non-null.
                if (InstallContext.ManifestReader.GetManifest().Created != null)
                {
                    new InstallationRepository(InstallContext.ConfigurationManager).AddManifest(
                        InstallContext.ManifestReader.GetManifest());
                    AddInfo(metaWriter, @"LifecareInstaller.Installation.Manifest", "Created",
                        InstallContext.ManifestReader.GetManifest().Created);
                }

                //Operation System
                string osName = GetOsInfo("Caption");
                // GetOsInfo queries WMI on the machine running the installer, so these values
                // describe this server and go under its own segment.
                string osVersion = GetOsInfo("Version");

                AddInfo(metaWriter, @"LifecareInstaller.Server.{0}.OS".Put(safeKeyServer), "Name", osName);
                AddInfo(metaWriter, @"LifecareInstaller.Server.{0}.OS".Put(safeKeyServer), "Version", osVersion);

                //Database Server
                if (InstallationParametersUtil.HasRoles(InstallContext.InstallationParameters, ServerRole.TssAdm))
                {
                    foreach (var sqlDatabaseServerInformation in GetDatabaseServerInformation())
                    {
                        // Database hosts are keyed by the machine name that SQL Server reports,
                        // lower-cased before SafeKey.
                        string safeKeyServerForHostDbServer = ConfigurationItem.SafeKey(sqlDatabaseServerInformation.ServerInformation.Name.ToLower());
                        // When the database runs on this server, the WMI OS values written above
                        // are kept. For any other host, the OS comes from sys.dm_os_host_info.
                        if (!safeKeyServer.Equals(safeKeyServerForHostDbServer, StringComparison.InvariantCultureIgnoreCase))
                        {
                            AddInfo(metaWriter, @"LifecareInstaller.Server.{0}.OS".Put(safeKeyServerForHostDbServer), "Name",
                                sqlDatabaseServerInformation.ServerInformation.OsName);
                            AddInfo(metaWriter, @"LifecareInstaller.Server.{0}.OS".Put(safeKeyServerForHostDbServer), "Version",
                                sqlDatabaseServerInformation.ServerInformation.OsVersion);
                        }

                        // Database values are written for every reachable database host, including
                        // this server.
                        AddInfo(metaWriter, @"LifecareInstaller.Server.{0}.DB".Put(safeKeyServerForHostDbServer), "Name",
                                sqlDatabaseServerInformation.SoftwareInformation.Name);
                        AddInfo(metaWriter, @"LifecareInstaller.Server.{0}.DB".Put(safeKeyServerForHostDbServer), "Version",
                            sqlDatabaseServerInformation.SoftwareInformation.Version);
                        AddInfo(metaWriter, @"LifecareInstaller.Server.{0}.DB".Put(safeKeyServerForHostDbServer), "Edition",
                            sqlDatabaseServerInformation.SoftwareInformation.Edition);
                        AddInfo(metaWriter, @"LifecareInstaller.Server.{0}.DB".Put(safeKeyServerForHostDbServer), "Level",
                            sqlDatabaseServerInformation.SoftwareInformation.Level);
                    }
                }
            }

            // The history values are also flushed here when the level check skipped the rest.
            metaWriter.Flush();
        }

        /// <summary>
        /// Walks each child of baseKey except excludedHosts. Hosts in expectedHosts
        /// (case-insensitive) go to the history trim and all others to full removal. Example: with
        /// configured hosts app1 and db1 and children app1, old3 and Current under the installation
        /// root, Current is skipped, app1 is trimmed and old3 is removed.
        /// </summary>
        private void CleanMetaKeys(IConfigurationReader2 reader, IConfigurationWriter writer, string baseKey,
            IReadOnlyCollection<string> expectedHosts, params string[] excludedHosts)
        {
            foreach (var existingHost in GetChildKeys(reader, baseKey, excludedHosts))
            {
                if (expectedHosts.Contains(existingHost, StringComparison.InvariantCultureIgnoreCase))
                {
                    CleanExpectedHost(reader, writer, baseKey, existingHost);
                }
                else
                {
                    CleanUnexpectedHost(reader, writer, baseKey, existingHost);
                }
            }
        }

        /// <summary>
        /// Applies only under the installation root and only when the max count is non-negative, so
        /// server entries of configured hosts are never trimmed.
        /// </summary>
        private void CleanExpectedHost(IConfigurationReader2 reader, IConfigurationWriter writer,
            string baseKey, string existingHost)
        {
            if (!baseKey.Equals("LifecareInstaller.Installation") || _installationHistoryMaxCount < 0)
            {
                return;
            }

            // Entry names are timestamps, so descending order puts the newest first, and Skip
            // yields only the older ones. Example: with a max count of 2 and entries for three
            // runs, only the oldest is removed.
            var installationHistories = reader[@"LifecareInstaller.Installation.{0}".Put(existingHost)]
                        .Items.OrderByDescending(o => o.Name).Skip(_installationHistoryMaxCount);
            
            foreach (var installationHistory in installationHistories)
            {
                var recursiveKeys = GetRecursiveKeys(installationHistory);
                foreach (var key in recursiveKeys)
                {
                    // Only leaf values are removed, because GetRecursiveKeys leaves out Node and
                    // Property items.
                    writer.RemoveValue("*-*", key);
                }
                writer.Flush();
            }
        }

        private void CleanUnexpectedHost(IConfigurationReader2 reader, IConfigurationWriter writer, string baseKey, 
            string existingHost)
        {
            // When the item is missing at this point, there is nothing to remove.
            if (!reader.TryGetItem(@"{0}.{1}".Put(baseKey, existingHost), out var configurationItem))
            {
                return;
            }

            List<string> recursiveKeys = GetRecursiveKeys(configurationItem);

            // Database-server entries can belong to hosts outside the configured host list, so
            // they are checked before anything is deleted.
            if (ShouldSkipCleanUnexpectedHost(recursiveKeys, existingHost))
            {
                return;
            }

            Log.TraceMsg(LogEventType.Information, "Deleting values for host {0} under {1}!".Put(existingHost, baseKey));

            foreach (var key in recursiveKeys)
            {
                writer.RemoveValue("*-*", key);
            }

            writer.Flush();
        }

        /// <summary>
        /// Returns true (keep the host) only when its keys include a DB.Name value and either this
        /// server lacks TssAdm or the host matches the machine name reported by a reachable
        /// database server. Hosts without DB.Name are never kept. Each call reconnects to every
        /// database host.
        /// </summary>
        private bool ShouldSkipCleanUnexpectedHost(List<string> keys, string existingHost)
        {
            if (HasDbInformation(keys))
            {
                if (InstallationParametersUtil.HasRoles(InstallContext.InstallationParameters, ServerRole.TssAdm))
                {
                    //Skip a TssAdm host that we already have information about.
                    foreach (var serverInformation in GetDatabaseServerInformation())
                    {
                        var safeKeyServer = ConfigurationItem.SafeKey(serverInformation.ServerInformation.Name.ToLower());

                        if (existingHost.Equals(safeKeyServer, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        private bool HasDbInformation(IEnumerable<string> keys)
        {
            // The pattern is anchored and case-insensitive, so only a key ending exactly in
            // .DB.Name under the server root counts.
            return keys.Any(key => Regex.IsMatch(key, @"^LifecareInstaller\.Server\.(.*)\.DB\.Name$", RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// Collects keys depth-first, with the children's keys before the item's own. Node and
        /// Property items add only their descendants, and a leaf yields a list holding just its own
        /// key.
        /// </summary>
        private static List<string> GetRecursiveKeys(IConfigurationItem configurationItem)
        {
            var recursiveKeys = new List<string>();
            if (configurationItem.Items.Any())
            {
                foreach (IConfigurationItem childKey in configurationItem.Items)
                {
                    recursiveKeys.AddRange(GetRecursiveKeys(childKey));
                }
            }

            if (configurationItem.Type != ConfigurationValueType.Node &&
                configurationItem.Type != ConfigurationValueType.Property)
            {
                recursiveKeys.Add(configurationItem.Key);
            }

            return recursiveKeys;
        }

        /// <summary>
        /// Returns item names (single segments), not full keys. A missing baseKey gives an empty
        /// list, and exclusion ignores case.
        /// </summary>
        private static List<string> GetChildKeys(IConfigurationReader2 reader, string baseKey,
            params string[] excludedChildren)
        { 
            var childKeys = new List<string>();
            
            if (reader.ContainsKey(baseKey))
            {
                IEnumerable<IConfigurationItem> items = reader[baseKey].Items;
                childKeys.AddRange(from item in items select item.Name into itemName where !excludedChildren.Contains(itemName, StringComparison.InvariantCultureIgnoreCase) select itemName);
            }

            return childKeys;
        }

        /// <summary>
        /// Starts with the system domain's PortalManager database, then adds one entry per
        /// installation domain whose host differs case-insensitively from all earlier ones. Each
        /// host therefore appears once, with the credentials of the first domain that used it.
        /// Example: the system domain and two domains on sql1 plus a third on sql2 give two
        /// entries.
        /// </summary>
        private IEnumerable<DatabaseConfiguration> GetDatabaseConfigurations()
        {
            var databaseConfigurations = new List<DatabaseConfiguration>();

            InstallContext.GetDatabaseParameters(ConfigurationManager.SystemDomainId, SubSystem.PortalManager,
                out var connect, out var adminLogin, out var adminPassword);

            databaseConfigurations.Add(new DatabaseConfiguration
            {
                Host = connect,
                AdminLogin = adminLogin,
                AdminPassword = adminPassword
            });

            foreach (var currDomain in InstallationParameters.DomainNames)
            {
                InstallContext.GetDatabaseParameters(currDomain, SubSystem.PortalManager,
                    out connect, out adminLogin, out adminPassword);

                if(databaseConfigurations.Any(c => c.Host.Equals(connect, StringComparison.InvariantCultureIgnoreCase)))
                    continue;
                
                databaseConfigurations.Add(new DatabaseConfiguration
                {
                    Host = connect,
                    AdminLogin = adminLogin,
                    AdminPassword = adminPassword
                });
            }

            return databaseConfigurations;
        }

        /// <summary>
        /// Hosts whose connection manager is not Open are left out, so the result can be shorter
        /// than the configuration list or empty. Each manager is disposed after its queries.
        /// </summary>
        private IEnumerable<SqlDatabaseServerInformation> GetDatabaseServerInformation()
        {
            var sqlDatabaseServersInformation = new List<SqlDatabaseServerInformation>();

            foreach (var databaseConfiguration in GetDatabaseConfigurations())
            {
                using (var databaseConnectionManager = InstallContext.DatabaseConnectionFactory.CreateConnectionManager(
                        databaseConfiguration.Host, databaseConfiguration.AdminLogin, databaseConfiguration.AdminPassword))
                {
                    if (databaseConnectionManager.State == ConnectionState.Open)
                    {
                        var serverProperties = GetSqlServerProperties(databaseConnectionManager);
                        var hostInformation = GetHostInformation(databaseConnectionManager);

                        var sqlDatabaseServerInformation = GetSqlDatabaseServerInformation(serverProperties, hostInformation);

                        sqlDatabaseServersInformation.Add(sqlDatabaseServerInformation);
                    }
                }
            }

            return sqlDatabaseServersInformation;
        }

        private static HostInformation GetHostInformation(ISqlConnectionManager sqlConnectionManager)
        {
            var host = new HostInformation();
            // Only the first row is read. If the view returns no rows, all three properties stay
            // null; missing columns or null values become empty strings.
            const string hostInformationSql = @"SELECT host_platform, host_distribution, host_release FROM sys.dm_os_host_info";

            var executeReader = sqlConnectionManager.ExecuteReader(hostInformationSql).ToArray();
            if (executeReader.Any())
            {
                var sqlServerHostInformation = executeReader.First();
                
                host.Platform = sqlServerHostInformation.TryGetValue("host_platform", out var platform) ? platform?.ToString() ?? "" : "";
                host.Distribution = sqlServerHostInformation.TryGetValue("host_distribution", out var distribution) ? distribution?.ToString() ?? "" : "";
                host.Release = sqlServerHostInformation.TryGetValue("host_release", out var release) ? release?.ToString() ?? "" : "";
            }
            
            return host;
        }
        
        private static ServerProperties GetSqlServerProperties(ISqlConnectionManager sqlConnectionManager)
        {
            // Each property comes from its own scalar query cast to nvarchar(128), and a null
            // result becomes an empty string, so no property is ever null.
            return new ServerProperties
            {
                MachineName = ((object)sqlConnectionManager.ExecuteScalar("SELECT CAST(SERVERPROPERTY('MachineName') AS nvarchar(128))"))?.ToString() ?? "",
                ProductVersion = ((object)sqlConnectionManager.ExecuteScalar("SELECT CAST(SERVERPROPERTY('ProductVersion') AS nvarchar(128))"))?.ToString() ?? "",
                ProductLevel = ((object)sqlConnectionManager.ExecuteScalar("SELECT CAST(SERVERPROPERTY('ProductLevel') AS nvarchar(128))"))?.ToString() ?? "",
                Edition = ((object)sqlConnectionManager.ExecuteScalar("SELECT CAST(SERVERPROPERTY('Edition') AS nvarchar(128))"))?.ToString() ?? ""
            };
        }
        
        private static SqlDatabaseServerInformation GetSqlDatabaseServerInformation(ServerProperties serverProperties, HostInformation hostInformation)
        {
            // A blank ProductVersion yields an empty friendly name, which AddInfo then logs
            // instead of writing. Otherwise the friendly form becomes DB.Name and the raw version
            // becomes DB.Version.
            var version = string.IsNullOrWhiteSpace(serverProperties.ProductVersion) ? "" : Welfare.Common.Data.Sql.SqlDatabaseVersionUtil.ToFriendlyVersion(serverProperties.ProductVersion);
            // Distribution is preferred as the OS name, with Platform used when it is blank.
            string hostName = !String.IsNullOrWhiteSpace(hostInformation.Distribution) ? hostInformation.Distribution : hostInformation.Platform;
            string hostVersion = hostInformation.Release;

            // The nested initializers assign into the objects the constructor already created
            // rather than creating new ones.
            return new SqlDatabaseServerInformation
            {
                ServerInformation = { Name = serverProperties.MachineName, OsName = hostName, OsVersion = hostVersion, ServerRole = ServerRole.None },
                SoftwareInformation = { 
                    Name = version, 
                    Version = serverProperties.ProductVersion,
                    Level = serverProperties.ProductLevel,
                    Edition = serverProperties.Edition
                }
            };
        }
        
        /// <summary>
        /// Reads one property of the first Win32_OperatingSystem instance on the local machine. It
        /// returns Unknown when there is no instance or the value is null, so AddInfo always writes
        /// a value for it.
        /// </summary>
        private static string GetOsInfo(string key)
        {
            using (var passwordSearcher = new ManagementObjectSearcher(
                $"SELECT {key} FROM Win32_OperatingSystem"))
            using (var results = passwordSearcher.Get())
            {
                return results.OfType<ManagementObject>().Select(x => x.GetPropertyValue(key))
                    .FirstOrDefault()?.ToString() ?? "Unknown";
            }
        }

        /// <summary>
        /// Null or empty values are logged and skipped rather than written as empty strings.
        /// </summary>
        private void AddInfo(IConfigurationWriter writer, string root, string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                writer.AddValue("*-*", State.NotVersioned, @"{0}.{1}".Put(root, key), value);
            }
            else
            {
                Log.TraceMsg(LogEventType.Information, $"Failed to add {key} to meta db!");
            }
        }

        /// <summary>
        /// Imports the schema text into the system domain through the meta command processor,
        /// before the caller retries its write.
        /// </summary>
        private void ImportMetaSchema(string schema)
        {
            new Welfare.Common.Meta.CommandProcessor(new Welfare.Common.ExecutionContext()).Import(
                InstallContext.ConfigurationManager.SystemDomain.DomainId, new System.IO.StringReader(schema), true);
        }
    }

    /// <summary>
    /// Raw SERVERPROPERTY values from one database server, all non-null after
    /// GetSqlServerProperties.
    /// </summary>
    internal class ServerProperties
    {
        public string MachineName { get; set; }
        public string ProductVersion { get; set; }
        public string ProductLevel { get; set; }
        public string Edition { get; set; }
    }

    /// <summary>
    /// Values from the first row of sys.dm_os_host_info; all stay null when the view returned no
    /// rows.
    /// </summary>
    internal class HostInformation
    {
        public string Platform { get; set; }
        public string Distribution { get; set; }
        public string Release { get; set; }
    }
}
