/*
 * Extends the phase-driven installer with helpers for subsystems that ship a server part and a
 * client part. It builds paths to their .def definition files inside the package, combines a fixed
 * filter prefix with a configured pipe-separated list, and assembles SystemIniFile objects holding
 * database and log settings. Ini values come from the installation parameters, read per domain and
 * subsystem, with a global fallback for database type, connection and system user. Subclasses
 * supply the server role, filter prefix and filter key and decide when to use the ini and log
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public abstract class BaseSystemInstaller : BaseInstaller
    {
        /// <summary>
        /// Created empty in the constructor and left to subclasses to maintain.
        /// </summary>
        protected readonly List<TnsServerInfo> StoppedBrokers;

        protected abstract override ServerRole GetDefaultServerRole();

        /// <summary>
        /// Folder and file base names inside the package, used to build the definition file URIs
        /// below.
        /// </summary>
        protected string ServerPart { get; set; }
        protected string ClientPart { get; set; }

        protected BaseSystemInstaller(InstallContext installContext, bool abortOnError, string serverPart, string clientPart) : base(installContext, abortOnError)
        {
            StoppedBrokers = new List<TnsServerInfo>();
            ServerPart = serverPart;
            ClientPart = clientPart;
        }

        /// <summary>
        /// Recomputed on each read. It returns the prefix alone when the parameter under
        /// TsbFilterKey is empty; otherwise it returns the prefix followed by the value's
        /// pipe-separated parts, so prefix [A] and value x|y give [A, x, y]. Split keeps empty
        /// parts, so x||y adds an empty entry.
        /// </summary>
        protected string[] TsbFilter
        {
            get
            {
                var filterString = InstallationParameters.GetValue(TsbFilterKey, string.Empty);
                if (string.IsNullOrEmpty(filterString))
                {
                    return TsbFilterPrefix;
                }

                var filterArray = filterString.Split('|');
                var returnString = new string[TsbFilterPrefix.Length + filterArray.Length];
                Array.Copy(TsbFilterPrefix, returnString, TsbFilterPrefix.Length);
                Array.Copy(filterArray, 0, returnString, TsbFilterPrefix.Length, filterArray.Length);

                return returnString;
            }
        }

        /// <summary>
        /// Overridden by subclasses to supply the fixed leading entries and the parameter key for
        /// TsbFilter.
        /// </summary>
        protected virtual string[] TsbFilterPrefix => Array.Empty<string>();
        protected virtual string TsbFilterKey => string.Empty;

        /// <summary>
        /// Null when the context has no package; otherwise
        /// Package\ServerPart\install\temp\definitionfiles\ServerPart.def, so part srv gives
        /// ...\srv\install\temp\definitionfiles\srv.def. Uri requires the combined path to be
        /// absolute.
        /// </summary>
        protected Uri ServerDefinitionFileUri => InstallContext.HasPackage() ? new Uri(Path.Combine(InstallContext.Package, ServerPart, @"install\temp\definitionfiles", ServerDefinitionFileName)) : null;
        protected Uri ClientDefinitionFileUri => InstallContext.HasPackage() ? new Uri(Path.Combine(InstallContext.Package, ClientPart, @"install\temp\definitionfiles", ClientDefinitionFileName)) : null;

        private  string ServerDefinitionFileName => $"{ServerPart}.def";
        private  string ClientDefinitionFileName => $"{ClientPart}.def";

        internal static string GetTssDomainUppercaseWithAtCharacter(string domain)
        {
            return !string.IsNullOrEmpty(domain) ? $"@{domain.ToUpper()}" : string.Empty;
        }

        /// <summary>
        /// Seeds the ini with defaults shared by every subsystem. The type comparison is
        /// case-insensitive, and only Oracle takes the Oracle branch, where the system user is
        /// fixed to SYSTEM and the argument is ignored. Any other value, including the SqlServer
        /// default, gets the SQL Server settings.
        /// </summary>
        private static SystemIniFile GetSystemIniFile(string systemIniFileName, string databaseType, string systemUser)
        {
            var systemIniFile = new SystemIniFile(systemIniFileName);

            systemIniFile.AddObject("Generellt", "LAND", "se");
            systemIniFile.AddObject("Databas", "FAKTOR", "1");
            systemIniFile.AddObject("Databas", "VY", "NEJ");
            systemIniFile.AddObject("Databas", "GRANT", "VY");
            systemIniFile.AddObject("Databas", "DBB_PATH", @".\");

            if (databaseType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                systemIniFile.AddObject("Databas", "SYSTEMANV", "SYSTEM");
                systemIniFile.AddObject("Oracle", "INDTABLESPACE", "PROIDX");
                systemIniFile.AddObject("Oracle", "DEFTABLESPACE", "PROCAP");
                systemIniFile.AddObject("Oracle", "TEMPTABLESPACE", "TEMP");
            }
            else
            {
                systemIniFile.AddObject("SQLServer", "DEFSEGMENT", "PRIMARY");
                systemIniFile.AddObject("Databas", "SYSTEMANV", systemUser);
            }

            return systemIniFile;
        }

        protected SystemIniFile GetVelletecSystemIniFile(string filename, string velletecSubSystemDatabase)
        {
            // Velletec settings are read for domain * with a global fallback for system user, type
            // and connection.
            var systemUser = InstallationParameters.GetWithDomainAndGlobalFallback("*", SubSystem.Velletec, "SystemDbUser", "");
            var databaseType = InstallationParameters.GetWithDomainAndGlobalFallback("*", SubSystem.Velletec, "DatabaseType", "SqlServer");

            var systemIniFile = GetSystemIniFile(filename, databaseType, systemUser);

            // OWNER and DBUSER both come from the same <prefix>DatabaseUser key, so prefix Main
            // reads MainDatabaseUser; per-database keys have no global fallback.
            systemIniFile.AddObject("Databas", "OWNER", InstallationParameters.GetDomainValue("*", SubSystem.Velletec, $"{velletecSubSystemDatabase}DatabaseUser", ""));
            systemIniFile.AddObject("Databas", "DBUSER", InstallationParameters.GetDomainValue("*", SubSystem.Velletec, $"{velletecSubSystemDatabase}DatabaseUser", ""));

            systemIniFile.AddObject("Databas", "SERVER", databaseType);
            systemIniFile.AddObject("Databas", "DBTYP", databaseType);

            if (databaseType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                systemIniFile.AddObject("Oracle", "ORACLEALIAS", InstallationParameters.GetWithDomainAndGlobalFallback("*", SubSystem.Velletec, "DatabaseConnect", ""));
            }
            else
            {
                systemIniFile.AddObject("Databas", "SERVERNAMN", InstallationParameters.GetWithDomainAndGlobalFallback("*", SubSystem.Velletec, "DatabaseConnect", ""));
                systemIniFile.AddObject("SQLServer", "DBNAME", InstallationParameters.GetDomainValue("*", SubSystem.Velletec, $"{velletecSubSystemDatabase}Database", ""));
                systemIniFile.AddObject("SQLServer", "DEFFILE", InstallationParameters.GetDomainValue("*", SubSystem.Velletec, $"{velletecSubSystemDatabase}DatabaseDeffile", ""));
                systemIniFile.AddObject("SQLServer", "LOGFILE", InstallationParameters.GetDomainValue("*", SubSystem.Velletec, $"{velletecSubSystemDatabase}DatabaseLogfile", ""));
            }

            return systemIniFile;
        }

        protected SystemIniFile GetSystemDomainIniFile(string domain, SubSystem subSystem)
        {
            // Unlike the Velletec variant, the file name is derived from subsystem and domain,
            // OWNER comes from TableOwner and DBUSER from DatabaseUser. Type, connection and
            // system user fall back to global values, while database user, owner, name and file
            // paths do not.
            var systemIniFile = GetSystemIniFile(GetSystemIniFileName(subSystem.ToString(), domain), InstallationParameters.GetWithDomainAndGlobalFallback(domain, subSystem, "DatabaseType", "SqlServer"), InstallationParameters.GetWithDomainAndGlobalFallback(domain, subSystem, "SystemDbUser", ""));

            systemIniFile.AddObject("Databas", "DBUSER", InstallationParameters.GetDomainValue(domain, subSystem, "DatabaseUser", ""));
            systemIniFile.AddObject("Databas", "OWNER", InstallationParameters.GetDomainValue(domain, subSystem, "TableOwner", ""));
            systemIniFile.AddObject("Databas", "SERVER", InstallationParameters.GetWithDomainAndGlobalFallback(domain, subSystem, "DatabaseType", "SqlServer"));
            systemIniFile.AddObject("Databas", "DBTYP", InstallationParameters.GetWithDomainAndGlobalFallback(domain, subSystem, "DatabaseType", "SqlServer"));

            // DatabaseType is looked up again with the same default, so this branch matches the
            // one GetSystemIniFile took.
            if (InstallationParameters.GetWithDomainAndGlobalFallback(domain, subSystem, "DatabaseType", "SqlServer").Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                systemIniFile.AddObject("Oracle", "ORACLEALIAS", InstallationParameters.GetWithDomainAndGlobalFallback(domain, subSystem, "DatabaseConnect", ""));
            }
            else
            {
                systemIniFile.AddObject("Databas", "SERVERNAMN", InstallationParameters.GetWithDomainAndGlobalFallback(domain, subSystem, "DatabaseConnect", ""));
                systemIniFile.AddObject("SQLServer", "DBNAME", InstallationParameters.GetDomainValue(domain, subSystem, "Database", ""));
                systemIniFile.AddObject("SQLServer", "DEFFILE", InstallationParameters.GetDomainValue(domain, subSystem, "DEFFILE", ""));
                systemIniFile.AddObject("SQLServer", "LOGFILE", InstallationParameters.GetDomainValue(domain, subSystem, "LOGFILE", ""));
            }

            return systemIniFile;
        }

        protected string GetSystemIniFileName(string system, string domain)
        {
            return $"{InstallContext.ServerDirectory}{system}{GetTssDomainUppercaseWithAtCharacter(domain)}.ini";
        }

        /// <summary>
        /// Writes the log file name and switches logging and tracing to file and console off (0),
        /// with timestamps on and thread ids off.
        /// </summary>
        protected void AddLogSection(SystemIniFile systemIniFile, string logFileName)
        {
            systemIniFile.AddObject("Log", "LogFile", logFileName);
            systemIniFile.AddObject("Log", "LogToFile", "0");
            systemIniFile.AddObject("Log", "LogToConsole", "0");
            systemIniFile.AddObject("Log", "TraceToFile", "0");
            systemIniFile.AddObject("Log", "TraceToConsole", "0");
            systemIniFile.AddObject("Log", "ShowTime", "1");
            systemIniFile.AddObject("Log", "ShowThreadID", "0");
        }
    }
}
