/*
 * Reads server and installation-history data from the system domain of the configuration service.
 * The helper points ConfigurationManager at the meta-service URI and then lazily caches one reader
 * for all later queries. GetServers turns each host item into a ServerInformation with its role
 * and OS details, and GetHistory returns up to 15 install records for one host with their
 * timestamps reformatted. ExistingInstallationInfo carries the state of an existing installation,
 * with levels also exposed as normalized strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    /// <summary>
    /// One entry of a host's install history; Date holds either the reformatted timestamp or the
    /// raw entry name.
    /// </summary>
    public class InstallationHistory
    {
        public string Build { get; set; }
        public string Level { get; set; }
        public string Date { get; set; }
        public bool Merged { get; set; }
    }

    public class InstallationHistoryHelper
    {
        private readonly IConfigurationManager _configurationManager;
        /// <summary>
        /// Cached on first use by GetReader and reused for the lifetime of the helper.
        /// </summary>
        private IConfigurationReader2 _reader;
		private IConfigurationWriter _writer;

        public InstallationHistoryHelper(Uri metaServiceUri, IConfigurationManager configurationManager = null)
        {
            // Falls back to the shared ConfigurationManager instance when none is injected.
            _configurationManager = configurationManager ?? ConfigurationManager.Instance;
            // Sets the static MetaServiceUri on ConfigurationManager, which affects every later
            // use of ConfigurationManager in the process.
            ConfigurationManager.MetaServiceUri = metaServiceUri;
        }

        /// <summary>
        /// Parses the string as an absolute URI, which throws if it is not one.
        /// </summary>
        public InstallationHistoryHelper(string metaService, IConfigurationManager configurationManager = null)
            : this(new Uri(metaService), configurationManager)
        {
        }

        /// <summary>
        /// Returns an empty sequence when no hosts section exists; a missing ThisServer or
        /// ServerRole item becomes an empty string.
        /// </summary>
        public IEnumerable<ServerInformation> GetServers()
        {
            IConfigurationReader2 reader = GetReader();
            if (!reader.ContainsKey("LifecareInstaller.Configuration.Hosts"))
            {
                return Enumerable.Empty<ServerInformation>();
            }
            var list = new List<ServerInformation>();

            var hostSection = reader["LifecareInstaller.Configuration.Hosts"];
            foreach (var host in hostSection.Items)
            {
                string thisServer = host.ContainsItem("ThisServer") ? host["ThisServer"].GetString() : string.Empty;
                string serverRole = host.ContainsItem("ServerRole") ? host["ServerRole"].GetString() : string.Empty;

                // OS details are read from LifecareInstaller.Server.<host item name>.OS.Name and
                // .Version, and become empty strings when absent.
                string serverOsKey = string.Format("LifecareInstaller.Server.{0}.OS", host.Name);
                string serverOsName;
                reader.TryGetString(String.Format("{0}.Name", serverOsKey), out serverOsName);
                string serverOsVersion;
                reader.TryGetString(String.Format("{0}.Version", serverOsKey), out serverOsVersion);

                list.Add(new ServerInformation
                    {
                        Name = thisServer,
                        ServerRole = ServerRoleUtils.Parse(serverRole),
                        OsName = serverOsName ?? String.Empty,
                        OsVersion = serverOsVersion ?? String.Empty
                    });
            }

            return list;
        }

        public IEnumerable<InstallationHistory> GetHistory(string host)
        {
            IConfigurationReader2 reader = GetReader();
            if (!reader.ContainsKey("LifecareInstaller.Installation"))
            {
                return Enumerable.Empty<InstallationHistory>();
            }

            var list = new List<InstallationHistory>();

            // The host is passed through SafeKey before it is used as part of the configuration
            // key.
            string installationKey = string.Format("LifecareInstaller.Installation.{0}",
                                                   ConfigurationItem.SafeKey(host));
            var hostInstallSectionsMatches = reader[installationKey];

            // Entry names are sorted as strings in descending order and only the first 15 are
            // kept, so timestamp names in one fixed format come out newest first.
            var hostInstallSections = hostInstallSectionsMatches.Items.OrderByDescending(c => c.Name).Take(15);

            foreach (var historyEntry in hostInstallSections)
            {
                string level = historyEntry.ContainsItem("Level") ? historyEntry["Level"].GetString() : string.Empty;
                string build = historyEntry.ContainsItem("Build") ? historyEntry["Build"].GetString() : string.Empty;
                // Merged is false unless the item exists and reads as true.
                bool merged = historyEntry.ContainsItem("Merged") && historyEntry["Merged"].GetBool();
                string date = historyEntry.Name;

                list.Add(new InstallationHistory
                    {
                        Level = level,
                        Build = build,
                        Merged = merged,
                        Date = FormatDate(date)
                    });
            }

            return list;
        }

        /// <summary>
        /// Only 13-character names are reformatted: characters 0–3 become the year, 4–5 the month,
        /// 6–7 the day, 9–10 the hour and 11–12 the minute. The character at index 8 is dropped;
        /// any other length is returned unchanged.
        /// </summary>
        private string FormatDate(string value)
        {
            if (value.Length != 13)
            {
                // Probably in old format
                return value;
            }
            string year = value.Substring(0, 4);
            string month = value.Substring(4, 2);
            string day = value.Substring(6, 2);
            string hour = value.Substring(9, 2);
            string minute = value.Substring(11, 2);

            return string.Format("{0}-{1}-{2} {3}:{4}", year, month, day, hour, minute);
        }

        /// <summary>
        /// The first call fixes the reader for the system domain, so later calls reuse the same
        /// reader.
        /// </summary>
        private IConfigurationReader2 GetReader()
        {
            return _reader ?? (_reader = _configurationManager.GetReader(ConfigurationManager.SystemDomainId, null));
        }

        private IConfigurationWriter GetWriter() {
            return _writer ?? (_writer = _configurationManager.GetWriter(ConfigurationManager.SystemDomainId));
        }

    }

    /// <summary>
    /// Defaults to not installed with an empty path; both level values start at 0.
    /// </summary>
    public class ExistingInstallationInfo {
        public bool Installed { get; set; }
        public string InstallationPath { get; set; }
        public int Level { get; set; }
        /// <summary>
        /// The level is formatted with the invariant culture so the digits passed to
        /// VersionUtil.Normalize do not depend on the machine's locale.
        /// </summary>
        public string LevelString => VersionUtil.Normalize(Level.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public int LastSuccessfullLevel { get; set; }
        public string LastSuccessfulltLevelString => VersionUtil.Normalize(LastSuccessfullLevel.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public ExistingInstallationInfo() {
            Installed = false;
            InstallationPath = string.Empty;
        }
    }
}
