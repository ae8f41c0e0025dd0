/*
 * Runs an import script against the SQL Server database of a meta domain and logs each result item
 * from the import engine with a timestamp. Each Import call builds its own dependency-injection
 * container, reads the connection string, opens the log file and the connection, resolves an
 * ImportEngineFactory and runs the script. The container, log writer and connection are disposed
 * when the call ends.
 */
using System;
using System.IO;
using System.Text;

using PRIVITIA.Welfare.Common.MemoryCache;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;

using Velletec.MetaService.Client.Abstractions;
using Velletec.TSS.Client;
using Velletec.TSS.Client.Script;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class SqlImpScriptImportEngine : IImpScriptImportEngine
    {
        private readonly string _logDirectory;

        /// <summary>
        /// Install ID, e.g. date and time.
        /// </summary>
        private readonly string _installId;
        private readonly SubSystem _system;

        public SqlImpScriptImportEngine(string logDirectory, string installId, SubSystem system)
        {
            this._logDirectory = logDirectory;
            this._installId = installId;
            this._system = system;
        }

        public void Import(string metaDomain, string tssDomain, string scriptPath)
        {
            using (var serviceProvider = ConfigureServices().BuildServiceProvider())
            {
                // Settings are looked up under the name "TSS" for the given meta domain, and their
                // ConnectionString is what the import runs against.
                var databaseSettingsRepository = DatabaseSettingsRepository.Create("TSS", metaDomain);
                var databaseSettings = databaseSettingsRepository.GetApplicationDatabaseConfiguration();

                // For example, system Core, domain D1 and install ID 42 give
                // tssimport_core_D1_42.log. The writer appends, so runs that produce the same name
                // share one file.
                var logFileName = "tssimport_" + this._system.ToString().ToLowerInvariant() + "_" + tssDomain + "_" + this._installId + ".log";
                var logFilePath = Path.Combine(_logDirectory, logFileName);

                using (var log = new StreamWriter(logFilePath, true, Encoding.Default))
                using (var connection = new SqlConnection(databaseSettings.ConnectionString))
                {
                    connection.Open();

                    var engineFactory = serviceProvider.GetService<ImportEngineFactory>();
                    // GetService returns null for an unregistered type, so a missing registration
                    // becomes an explicit error here.
                    if (engineFactory == null)
                    {
                        throw new Exception("Failed to create ImportEngineFactory!");
                    }

                    var engine = engineFactory.CreateDbImportEngine(null);

                    // Each reported item becomes one line: the local time to a ten-thousandth of a
                    // second, two spaces, then the item.
                    engine.WriteReturnItem = item =>
                    {
                        if (log != null)
                        {
                            var time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff");
                            log.WriteLine(time + "  " + item);
                        }
                    };

                    engine.Import(connection, null, null, null, scriptPath);
                }
            }
        }

        /// <summary>
        /// Registers the configuration manager as a singleton wrapping the shared configuration
        /// instance, then whatever AddTss adds. These are the only registrations, so
        /// ImportEngineFactory has to come from AddTss.
        /// </summary>
        private static IServiceCollection ConfigureServices()
        {
            var serviceCollection = new ServiceCollection();
            serviceCollection.AddSingleton<IConfigurationManager>(new LegacyConfigurationManager(PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.Instance));
            serviceCollection.AddTss();

            return serviceCollection;
        }
    }
}
