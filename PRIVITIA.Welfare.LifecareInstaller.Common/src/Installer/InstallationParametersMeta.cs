/*
 * Stores and reads installer settings in meta-service configuration domains rather than in a file.
 * Public getters and adders build dotted keys under LifecareInstaller.Configuration (General,
 * Systems, Hosts, Roles, Customers), plus Public.Address and Common.Services.RabbitMQ keys. Each
 * key is read from or written to either the system domain or the meta domain that is mapped to a
 * security-domain id. Writes go into per-domain writers that are cached in _writers and only reach
 * storage when Save imports the key schema and flushes them. Reads use fresh domain readers, so
 * values added since the last Save are not seen by getters such as IsEnabledDomain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Meta;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    /// <summary>
    /// Domain ids given to the public methods are security-domain ids. They are mapped to meta
    /// domain ids by matching each meta domain's PCC.Ciceron.SecurityDomain value, except the
    /// system domain id, which maps to itself.
    /// </summary>
    public class InstallationParametersMeta
    : InstallationParametersBase, IInstallationParameters
    {
        /// <summary>
        /// Maps a domain id to the culture used by GetWriterAndCreateDomain when the caller passes
        /// no culture.
        /// </summary>
        private readonly Dictionary<string, string> _domainCultures;
        private readonly IConfigurationManager _configurationManager;
        private readonly IDomainManager _domainManager;

        /// <summary>
        /// Keys written to the system domain through AddValueAndCacheKey since the last Save, so
        /// EnsureSystemValue does not write a default over them.
        /// </summary>
        private readonly ISet<string> _newSystemKeys;

        /// <summary>
        /// One writer per security-domain id, compared case-insensitively, created on demand by
        /// GetWriter and dropped by ResetCache and Save.
        /// </summary>
        private readonly IDictionary<string, IConfigurationWriter> _writers;

        /// <summary>
        /// Each line has the form AddMetaKey followed by pipe-separated fields, the second field
        /// being a key pattern where * matches one path segment. ImportMetaSchema imports these
        /// lines into the system domain before every flush.
        /// </summary>
        private const string MetaSchema = "AddMetaKey|LifecareInstaller.Configuration.Hosts.*|Node|Internal|Global|1\r\n" +
            "AddMetaKey|LifecareInstaller.Configuration.Hosts.*.*|String|Internal|Global|1\r\n" +
            "\r\n" +
            "AddMetaKey|LifecareInstaller.Configuration.Roles.*.*|String|Internal|Global|1\r\n" +
            "\r\n" +
            "AddMetaKey|LifecareInstaller.Enabled|Bool|Internal|Global|2\r\n" +
            "\r\n" +
            "AddMetaKey|LifecareInstaller.Configuration.General.*|String|Internal|Global|3\r\n" +
            "\r\n" +
            "AddMetaKey|LifecareInstaller.Configuration.Systems.*|Node|Internal|Global|3\r\n" +
            "AddMetaKey|LifecareInstaller.Configuration.Systems.*.*|String|Internal|Global|3\r\n" +
            "\r\n" +
            "AddMetaKey|LifecareInstaller.Configuration.Customers.*.General.*|String|Internal|Global|1\r\n" +
            "\r\n" +
            "AddMetaKey|Common.Services.RabbitMQ.HostName|String|Trusted|Global|1\r\n" +
            "AddMetaKey|Common.Services.RabbitMQ.UseTls|Bool|Trusted|Global|1\r\n" +
            "AddMetaKey|Common.Services.RabbitMQ.VirtualHost.*.Name|String|Trusted|Global|1\r\n" +
            "AddMetaKey|Common.Services.RabbitMQ.VirtualHost.*.UserName|String|Trusted|Global|1\r\n" +
            "AddMetaKey|Common.Services.RabbitMQ.VirtualHost.*.Password|String|Trusted|Global|1\r\n" +
            "AddMetaKey|Common.Services.RabbitMQ.Version|String|Trusted|Global|1\r\n";


        /// <summary>
        /// Null arguments fall back to an empty culture map, the shared
        /// ConfigurationManager.Instance and a new DomainManager, so callers can inject test
        /// doubles for any of them.
        /// </summary>
        public InstallationParametersMeta(Dictionary<string, string> domainCultures = null, IConfigurationManager configurationManager = null, IDomainManager domainManager = null)
        {
            _domainCultures = domainCultures ?? new Dictionary<string, string>();

            _configurationManager = configurationManager ?? ConfigurationManager.Instance;
            _domainManager = domainManager ?? new DomainManager(new ExecutionContext());

            _newSystemKeys = new HashSet<string>();
            _writers = new Dictionary<string, IConfigurationWriter>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Drops the cached writers without calling Flush on them. Values added to those writers
        /// since the last Save are therefore not written by a later Save.
        /// </summary>
        public void ResetCache()
        {
            _writers.Clear();
        }

        /// <summary>
        /// The system domain is skipped, so its LifecareInstaller.Enabled flag is never set here.
        /// For any other id, GetWriter throws if no meta domain is mapped to it yet.
        /// </summary>
        public void EnableDomain(string domainId, bool enable)
        {
            if (domainId != _configurationManager.SystemDomain.DomainId)
            {
                GetWriter(domainId).AddValue("*-*", State.Good, "LifecareInstaller.Enabled", enable ? "True" : "False");
            }
        }

        /// <summary>
        /// Unlike EnableDomain, this can create the meta domain first. It then marks it enabled and
        /// stores the security-domain id that later lookups match on.
        /// </summary>
        public void AddDomainName(string domainId, string metaDomainId, string culture = null)
        {
            if (domainId != _configurationManager.SystemDomain.DomainId)
            {
                var writer = GetWriterAndCreateDomain(domainId, metaDomainId, culture);
                writer.AddValue("*-*", State.Good, "LifecareInstaller.Enabled", "True");
                writer.AddValue("*-*", State.Good, "PCC.Ciceron.SecurityDomain", domainId);
            }
        }

        /// <summary>
        /// Lists the security-domain ids of meta domains whose LifecareInstaller.Enabled flag reads
        /// as true. A missing or unreadable flag excludes the domain.
        /// </summary>
        public IEnumerable<string> DomainNames
        {
            get
            {
                var metaDomains = new List<string>();
                foreach (var metaDomain in _configurationManager.ListDomains())
                {
                    var reader = _configurationManager.GetDomainReader(metaDomain.DomainId);
                    bool enabled;
                    if (reader.TryGetBool("LifecareInstaller.Enabled", out enabled) == false || enabled == false)
                    {
                        continue;
                    }
                    string domainId;
                    if (!reader.TryGetString("PCC.Ciceron.SecurityDomain", out domainId))
                    {
                        // A meta domain without a security-domain value is listed under its own
                        // meta domain id.
                        domainId = metaDomain.DomainId;
                    }
                    // When GetSingleDomain returns blank or whitespace, every qualifying domain is
                    // listed. Otherwise only the one whose id matches it, ignoring case.
                    var singleDomain = GetSingleDomain();
                    if (string.IsNullOrWhiteSpace(singleDomain)
                        || domainId.Equals(singleDomain, StringComparison.InvariantCultureIgnoreCase))
                    {
                        metaDomains.Add(domainId);
                    }
                }
                return metaDomains;
            }
        }

        /// <summary>
        /// Same as DomainNames except that the flag only has to be readable as a bool. A domain
        /// with LifecareInstaller.Enabled set to False is still listed.
        /// </summary>
        public IEnumerable<string> AllDomainNames
        {
            get
            {
                var metaDomains = new List<string>();
                foreach (var metaDomain in _configurationManager.ListDomains())
                {
                    var reader = _configurationManager.GetDomainReader(metaDomain.DomainId);
                    bool enabled;
                    if (reader.TryGetBool("LifecareInstaller.Enabled", out enabled) == false)
                    {
                        continue;
                    }
                    string domainId;
                    if (!reader.TryGetString("PCC.Ciceron.SecurityDomain", out domainId))
                    {
                        domainId = metaDomain.DomainId;
                    }
                    var singleDomain = GetSingleDomain();
                    if (string.IsNullOrWhiteSpace(singleDomain)
                        || domainId.Equals(singleDomain, StringComparison.InvariantCultureIgnoreCase))
                    {
                        metaDomains.Add(domainId);
                    }
                }
                return metaDomains;
            }
        }
  
        /// <summary>
        /// Always writes to the system domain, under LifecareInstaller.Configuration.General
        /// followed by SafeKey(key).
        /// </summary>
        public void AddValue(string key, string value)
        {
            key = GetValueKey(key);
            AddValueAndCacheKey(_configurationManager.SystemDomain.DomainId, key, value);
        }

        /// <summary>
        /// Returns defaultValue when the key is absent or holds only whitespace. See the private
        /// GetValue.
        /// </summary>
        public string GetValue(string key, string defaultValue = "")
        {
            key = GetValueKey(key);
            return GetValue(_configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId), key, defaultValue);
        }

        /// <summary>
        /// Returns the direct children of the General node as name and string-value pairs, or an
        /// empty sequence when the node does not exist.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetValues()
        {
            var reader = _configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId);
            if (!reader.ContainsKey("LifecareInstaller.Configuration.General"))
            {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }
            return reader["LifecareInstaller.Configuration.General"].Items.Select(item => new KeyValuePair<string, string>(item.Name, item.GetString()));
        }

        /// <summary>
        /// customerName is inserted into the key as given, without SafeKey, while the key part goes
        /// through SafeKey.
        /// </summary>
        public string GetCustomerValue(string customerName, string key, string defaultValue = "")
        {
            key = GetCustomerValueKey(customerName, key);
            return GetValue(_configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId), key, defaultValue);
        }

        /// <summary>
        /// Before writing the domain value, EnsureSystemValue makes sure the same key also exists
        /// in the system domain, defaulting to an empty string there.
        /// </summary>
        public void AddDomainValue(string domain, string key, string value)
        {
            key = GetValueKey(key);
            EnsureSystemValue(domain, key);
            AddValueAndCacheKey(domain, key, value);
        }

        /// <summary>
        /// For subsystem IFO and key K, the key becomes
        /// LifecareInstaller.Configuration.Systems.ifo. followed by SafeKey(K).
        /// </summary>
        public void AddDomainValue(string domain, SubSystem subSystem, string key, string value)
        {
            key = GetValueKey(key, subSystem);
            EnsureSystemValue(domain, key);
            AddValueAndCacheKey(domain, key, value);
        }

        /// <summary>
        /// Customer values live only in the system domain.
        /// </summary>
        public void AddCustomerValue(string customerName, string key, string value)
        {
            key = GetCustomerValueKey(customerName, key);
            AddValueAndCacheKey(_configurationManager.SystemDomain.DomainId, key, value);
        }

        public IEnumerable<KeyValuePair<string, string>> GetCustomerValues(string customerName)
        {
            return GetValues(_configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId), "LifecareInstaller.Configuration.Customers." + customerName + ".General");
        }

        /// <summary>
        /// Returns the names of the child nodes under Customers, in the order the reader lists
        /// them.
        /// </summary>
        public IEnumerable<string> CustomerNames
        {
            get
            {
                var reader = _configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId);
                if (!reader.ContainsKey("LifecareInstaller.Configuration.Customers"))
                {
                    return Enumerable.Empty<string>();
                }
                return reader["LifecareInstaller.Configuration.Customers"].Items.Select(item => item.Name);
            }
        }

        /// <summary>
        /// GetReader throws if domainId is neither the system domain nor mapped to a meta domain.
        /// </summary>
        public string GetDomainValue(string domainId, string key, string defaultValue = "")
        {
            key = GetValueKey(key);
            return GetValue(GetReader(domainId), key, defaultValue);
        }

        /// <summary>
        /// The system-domain check uses an ordinal, case-sensitive comparison. An id differing only
        /// in case goes through GetReader instead.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetDomainValues(string domainId)
        {
            if (domainId.Equals(_configurationManager.SystemDomain.DomainId))
            {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }
            var reader = GetReader(domainId);
            return GetValues(reader, "LifecareInstaller.Configuration.General");
        }

        public string GetDomainValue(string domainId, SubSystem subSystem, string key, string defaultValue = "")
        {
            // The domain actually read may be replaced by
            // InstallationParametersUtil.GetDomainToReadFrom before the subsystem key is built.
            domainId = InstallationParametersUtil.GetDomainToReadFrom(this, domainId, subSystem, key);
            key = GetValueKey(key, subSystem);
            return GetValue(GetReader(domainId), key, defaultValue);
        }

        public IEnumerable<KeyValuePair<string, string>> GetDomainValues(string domainId, SubSystem subSystem)
        {
            // The subsystem name is lower-cased to match the node names that GetValueKey(key,
            // subSystem) writes.
            return GetValues(GetReader(domainId), "LifecareInstaller.Configuration.Systems." + subSystem.ToString().ToLower());
        }

        public IEnumerable<string> HostNames
        {
            get
            {
                // Each host node is expected to hold a Name child, written by AddHostValue. A host
                // node without one makes item["Name"] fail or return nothing usable.
                var reader = _configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId);
                if (!reader.ContainsKey("LifecareInstaller.Configuration.Hosts"))
                {
                    return Enumerable.Empty<string>();
                }
                return reader["LifecareInstaller.Configuration.Hosts"].Items.Select(item => item["Name"].GetString());
            }
        }

        /// <summary>
        /// The host path segment is the lower-cased, SafeKey form of hostname. Name keeps the
        /// hostname as passed, which is what HostNames returns. The key part is appended without
        /// SafeKey.
        /// </summary>
        public void AddHostValue(string hostname, string key, string value)
        {
            var writer = GetWriter(_configurationManager.SystemDomain.DomainId);
            writer.AddValue("*-*", State.Good, GetHostValueKey("Name", hostname), hostname);
            writer.AddValue("*-*", State.Good, GetHostValueKey(key, hostname), value);
        }

        public string GetHostValue(string hostname, string key, string defaultValue = "")
        {
            key = GetHostValueKey(key, hostname);
            return GetValue(_configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId), key, defaultValue);
        }

        public IEnumerable<KeyValuePair<string, string>> GetHostValues(string hostname)
        {
            // Lower-casing must match GetHostValueKey, or a hostname passed in a different case
            // would miss its node.
            hostname = ConfigurationItem.SafeKey(hostname.ToLower());
            return GetValues(_configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId), "LifecareInstaller.Configuration.Hosts." + hostname);
        }

        /// <summary>
        /// Role values are kept only in the system domain. The role is validated before any key is
        /// built.
        /// </summary>
        public void AddRoleValue(ServerRole serverRole, string key, string value)
        {
            ValidateServerRoleParameter(serverRole);
            GetWriter(_configurationManager.SystemDomain.DomainId).AddValue("*-*", State.Good, GetRoleValueKey(key, serverRole), value);
        }

        public string GetRoleValue(ServerRole serverRole, string key, string defaultValue = "")
        {
            ValidateServerRoleParameter(serverRole);
            key = GetRoleValueKey(key, serverRole);
            return GetValue(_configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId), key, defaultValue);
        }

        public IEnumerable<KeyValuePair<string, string>> GetRoleValues(ServerRole serverRole)
        {
            ValidateServerRoleParameter(serverRole);
            var roleName = ConfigurationItem.SafeKey(serverRole.ToString());
            return GetValues(_configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId), "LifecareInstaller.Configuration.Roles." + roleName);
        }

        /// <summary>
        /// Maintenance jobs are not held in the meta service. This always reports none, and
        /// GetMaintenanceJobParameter always returns the default.
        /// </summary>
        public bool DoMaintenanceJobExist(string name)
        {
            return false;
        }

        public string GetMaintenanceJobParameter(string name, string key, string defaultValue = "")
        {
            return defaultValue;
        }

        /// <summary>
        /// True if at least one domain listed by DomainNames has the subsystem enabled.
        /// </summary>
        public bool IsEnabled(SubSystem subSystem, string hostname)
        {
            return DomainNames.Any(domain => IsEnabledDomain(domain, subSystem, hostname));
        }

        public bool IsEnabledDomain(string domainId)
        {
            var reader = GetReader(domainId);
            bool enabled;
            return reader.TryGetBool("LifecareInstaller.Enabled", out enabled) && enabled;
        }

        /// <summary>
        /// Hidden subsystems report false without reading configuration. Otherwise the flag is
        /// Systems.&lt;subsystem&gt;.Enabled in the mapped domain, and a missing or non-bool value
        /// counts as disabled.
        /// </summary>
        public bool IsEnabledDomain(string domainId, SubSystem subSystem, string hostname = null)
        {
            if (IsSubSystemHidden(subSystem))
            {
                return false;
            }

            var reader = GetReader(domainId);
            bool enabled;
            var enabledKey = GetValueKey("Enabled", subSystem);
            return reader.TryGetBool(enabledKey, out enabled) && enabled;
        }

        /// <summary>
        /// Public addresses are stored in the system domain under Public.Address plus the key,
        /// outside the LifecareInstaller tree.
        /// </summary>
        public void AddPublicAddress(SubSystem system, string key, string value)
        {
            key = "Public.Address." + key;
            GetWriter(_configurationManager.SystemDomain.DomainId).AddValue("*-*", State.Good, key, value);
        }

        /// <summary>
        /// Each subsystem maps to a fixed list of address names. KIR and KAR share the population
        /// entries, and any other subsystem yields an empty list.
        /// </summary>
        public IEnumerable<PublicAddress> GetPublicAddresses(SubSystem system)
        {
            var publicAddresses = new List<PublicAddress>();
            
            switch (system)
            {
                case SubSystem.Velletec:
                    AddPublicAddressToList(publicAddresses, "CoreBase");
                    AddPublicAddressToList(publicAddresses, "ApplicationBase");
                    AddPublicAddressToList(publicAddresses, "IntranetBase");
                    AddPublicAddressToList(publicAddresses, "WebBase");
                    AddPublicAddressToList(publicAddresses, "VelletecServicesBase");
                    AddPublicAddressToList(publicAddresses, "LifecareServicesBase");
                    AddPublicAddressToList(publicAddresses, "WeServicesBase");
                    AddPublicAddressToList(publicAddresses, "WeServicesApplicationBase");
                    AddPublicAddressToList(publicAddresses, "InfrastructureServicesBase");
                    AddPublicAddressToList(publicAddresses, "we_eventsystem_services_private");
                    AddPublicAddressToList(publicAddresses, "EducationCloudServicesBase");
                    break;
                case SubSystem.IFO:
                    AddPublicAddressToList(publicAddresses, "FamilyCareServicesBase");
                    AddPublicAddressToList(publicAddresses, "WeFamilyCareServicesBase");
                    break;
                case SubSystem.VOO:
                    AddPublicAddressToList(publicAddresses, "ElderlyCareServicesBase");
                    AddPublicAddressToList(publicAddresses, "WeElderlyCareServicesBase");
                    break;
                case SubSystem.BOU:
                    AddPublicAddressToList(publicAddresses, "EducationServicesBase");
                    AddPublicAddressToList(publicAddresses, "WeEducationServicesBase");
                    break;
                case SubSystem.KIR: 
                case SubSystem.KAR:
                    AddPublicAddressToList(publicAddresses, "PopulationServicesBase");
                    AddPublicAddressToList(publicAddresses, "WePopulationServicesBase");
                    break;
                case SubSystem.EcPlanning:
                    AddPublicAddressToList(publicAddresses, "WeEcPlanningServicesBase");
                    break;
            }
            return publicAddresses;
        }

        /// <summary>
        /// Only names that already have a string value in the system domain are added. Missing ones
        /// are skipped without error.
        /// </summary>
        private void AddPublicAddressToList(List<PublicAddress> publicAddresses, string name)
        {
            var key = "Public.Address." + name;
            string addr;
            var reader = _configurationManager.GetReader(_configurationManager.SystemDomain.DomainId);
            if (reader.TryGetString(key, out addr))
            {
                publicAddresses.Add(new PublicAddress{Key = name, Value = addr});
            }
        }

        /// <summary>
        /// Returns the Uri's OriginalString, so a stored value comes back unchanged. A value that
        /// TryReadUri rejects gives an empty string.
        /// </summary>
        public string GetPublicAddress(string key)
        {
            key = "Public.Address." + key;
            var systemReader = _configurationManager.GetReader(_configurationManager.SystemDomain.DomainId);
            Uri uri;
            if (!systemReader.TryReadUri(key, out uri))
            {
                return string.Empty;
            }
            return uri.OriginalString;
        }

        public RabbitMqConfiguration GetRabbitMqConfiguration()
        {
            var systemValueReader = GetReader(_configurationManager.SystemDomain.DomainId);
            var decryptor = new TitanCryptString();
            string hostName;
            systemValueReader.TryGetString("Common.Services.RabbitMQ.HostName", out hostName);
            bool useTls;
            systemValueReader.TryGetBool("Common.Services.RabbitMQ.UseTls", out useTls);
            string welfareVhName;
            systemValueReader.TryGetString("Common.Services.RabbitMQ.VirtualHost.Welfare.Name", out welfareVhName);
            string welfareUser;
            systemValueReader.TryGetString("Common.Services.RabbitMQ.VirtualHost.Welfare.UserName",out welfareUser);
            string encryptedPassword;
            systemValueReader.TryGetString("Common.Services.RabbitMQ.VirtualHost.Welfare.Password", out encryptedPassword);
            // A missing password is passed to Decrypt as an empty string. WelfarePassword is then
            // whatever the decryptor's ToString returns.
            decryptor.Decrypt(encryptedPassword ?? string.Empty);
            return new RabbitMqConfiguration
            {
                HostName = hostName ?? "mak://ApplicationBase",
                UseTls = useTls,
                WelfareVirtualHostName = welfareVhName ?? "welfare",
                WelfareUserName = welfareUser ?? "lifecare",
                WelfarePassword = decryptor.ToString(),
            };
        }

        /// <summary>
        /// Nothing is written when IsValid returns false. Otherwise each setting goes to both the
        /// Common.Services.RabbitMQ keys and mirrored General keys, and the password is stored only
        /// in its encrypted form.
        /// </summary>
        public void AddRabbitMqConfiguration(RabbitMqConfiguration rabbitMqConfiguration)
        {
            if (rabbitMqConfiguration.IsValid())
            {
                var encryptor = new TitanCryptString();
                encryptor.Encrypt(rabbitMqConfiguration.WelfarePassword ?? string.Empty);
                var systemValueWriter = GetWriter(_configurationManager.SystemDomain.DomainId);
                systemValueWriter.AddValue("*-*", State.Good, "Common.Services.RabbitMQ.HostName", rabbitMqConfiguration.HostName);
                systemValueWriter.AddValue("*-*", State.Good, "Common.Services.RabbitMQ.UseTls", rabbitMqConfiguration.UseTls.ToString());
                // Version is written as empty unless RabbitMqConsole reports a verified
                // connection.
                systemValueWriter.AddValue("*-*", State.Good, "Common.Services.RabbitMQ.Version", 
                    RabbitMqConsole.ConnectionVerified ? RabbitMqConsole.Version : string.Empty);

                systemValueWriter.AddValue("*-*", State.Good, "Common.Services.RabbitMQ.VirtualHost.Welfare.Name", rabbitMqConfiguration.WelfareVirtualHostName);
                systemValueWriter.AddValue("*-*", State.Good, "Common.Services.RabbitMQ.VirtualHost.Welfare.UserName", rabbitMqConfiguration.WelfareUserName);
                systemValueWriter.AddValue("*-*", State.Good, "Common.Services.RabbitMQ.VirtualHost.Welfare.Password", encryptor.ToString());
                systemValueWriter.AddValue("*-*", State.Good, "LifecareInstaller.Configuration.General.RabbitMqHostName", rabbitMqConfiguration.HostName);
                systemValueWriter.AddValue("*-*", State.Good, "LifecareInstaller.Configuration.General.RabbitMqUseTls", rabbitMqConfiguration.UseTls.ToString());
                systemValueWriter.AddValue("*-*", State.Good, "LifecareInstaller.Configuration.General.RabbitMqWelfareVirtualHostName", rabbitMqConfiguration.WelfareVirtualHostName);
                systemValueWriter.AddValue("*-*", State.Good, "LifecareInstaller.Configuration.General.RabbitMqWelfareUserName", rabbitMqConfiguration.WelfareUserName);
                systemValueWriter.AddValue("*-*", State.Good, "LifecareInstaller.Configuration.General.RabbitMqWelfarePassword", encryptor.ToString());
            }
        }

        /// <summary>
        /// The meta-service source supplies no scripts or email lists. These iterators yield
        /// nothing.
        /// </summary>
        public IEnumerable<string> GetScript(ScriptType type, string domain)
        {
            yield break;
        }

        public IEnumerable<string> GetEmails()
        {
            yield break;
        }

        public IEnumerable<string> GetEmails(string installer)
        {
            yield break;
        }

        /// <summary>
        /// Identifies this parameter source as the meta service.
        /// </summary>
        public string GetParameterSource()
        {
            return "MetaService";
        }

        public void SetInstallationType(string installationType)
        {
            throw new NotSupportedException();
        }

        public void DisableSystems(string[] systems)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// With no cached writers there is nothing pending, so the schema import is skipped too.
        /// </summary>
        public void Save(string path)
        {
            if (_writers.Count == 0)
            {
                return;
            }

            // The key schema is imported into the system domain before any writer flushes.
            ImportMetaSchema();

            _writers.Where(w => w.Key.Equals(_configurationManager.SystemDomain.DomainId)).ForEach(writer => writer.Value.Flush()); //Save system domain first
            _writers.Where(w => !w.Key.Equals(_configurationManager.SystemDomain.DomainId)).ForEach(writer => writer.Value.Flush());

            // Clearing both caches after flushing means the next write creates fresh writers and
            // EnsureSystemValue again consults stored system values.
            _writers.Clear();
            _newSystemKeys.Clear();
        }

        /// <summary>
        /// Enabling makes sure the system domain has the flag, defaulting to False, then writes
        /// True to the domain.
        /// </summary>
        public void AddSubSystem(string domain, SubSystem subSystem, bool enabled)
        {
            var enabledKey = GetValueKey("Enabled", subSystem);
            if (enabled)
            {
                EnsureSystemValue(domain, enabledKey, "False");
                AddValueAndCacheKey(domain, enabledKey, "True");
                return;
            }

            // Disabling writes False only if the stored flag currently reads true. For example,
            // VOO disabled in a domain with no stored flag writes nothing at all.
            if (!IsEnabledDomain(domain, subSystem))
            {
                return;
            }

            EnsureSystemValue(domain, enabledKey, "False");
            AddValueAndCacheKey(domain, enabledKey, "False");
        }

        /// <summary>
        /// Virtual, so a subclass can replace the import.
        /// </summary>
        protected virtual void ImportMetaSchema()
        {
            new CommandProcessor(new ExecutionContext()).Import(_configurationManager.SystemDomain.DomainId, new StringReader(MetaSchema), true);
        }

        /// <summary>
        /// Returns the direct children of the node at key as name and string-value pairs. A missing
        /// node gives an empty sequence rather than an exception.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> GetValues(IConfigurationReader2 reader, string key)
        {
            if (!reader.ContainsKey(key))
            {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }
            return reader[key].Items.Select(item => new KeyValuePair<string, string>(item.Name, item.GetString()));
        }

        /// <summary>
        /// An empty or whitespace value is treated like a missing key. For example, a stored value
        /// of two spaces returns defaultValue.
        /// </summary>
        private static string GetValue(IConfigurationReader2 reader, string key, string defaultValue)
        {
            if (!reader.ContainsKey(key))
            {
                return defaultValue;
            }

            var value = reader.ReadString(key);

            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Recording the key lets later EnsureSystemValue calls in the same session skip writing a
        /// default over this pending system value.
        /// </summary>
        private void AddValueAndCacheKey(string domain, string key, string value)
        {
            if (domain == _configurationManager.SystemDomain.DomainId)
            {
                _newSystemKeys.Add(key);
            }

            GetWriter(domain).AddValue("*-*", State.Good, key, value);
        }

        /// <summary>
        /// Skipped when the target is the system domain itself, or when the system key is already
        /// pending or stored. Otherwise systemValue, empty by default, is written to the system
        /// domain.
        /// </summary>
        private void EnsureSystemValue(string domain, string key, string systemValue = "")
        {
            if (domain == _configurationManager.SystemDomain.DomainId || _newSystemKeys.Contains(key))
            {
                return;
            }
            var reader = _configurationManager.GetDomainReader(_configurationManager.SystemDomain.DomainId);
            if (!reader.ContainsKey(key))
            {
                GetWriter(_configurationManager.SystemDomain.DomainId).AddValue("*-*", State.Good, key, systemValue);
            }
        }

        /// <summary>
        /// The cache is keyed by the security-domain id, so different casings of the same id share
        /// one writer. A lookup that finds no meta domain throws and leaves the cache unchanged.
        /// </summary>
        private IConfigurationWriter GetWriter(string domainId)
        {
            if (!_writers.ContainsKey(domainId))
            {
                var metaDomainId = GetMetaDomainIdForDomainId(domainId);
                if (metaDomainId == null)
                {
                    throw new Exception("no meta domain with tss domain " + domainId + " configured");
                }
                var writer = _configurationManager.GetWriter(metaDomainId);
                _writers.Add(domainId, writer);
            }
            return _writers[domainId];
        }

        /// <summary>
        /// An existing meta domain is matched by id, ignoring case, and the system domain id counts
        /// as existing. In both cases no domain is created.
        /// </summary>
        private IConfigurationWriter GetWriterAndCreateDomain(string domainId, string metaDomainId, string culture)
        {
            if (metaDomainId == _configurationManager.SystemDomain.DomainId
                || _configurationManager.ListDomains().Any(domain => domain.DomainId.Equals(metaDomainId, StringComparison.InvariantCultureIgnoreCase)))
            {
                return GetWriter(domainId);
            }
            
            if (string.IsNullOrEmpty(culture))
            {
                // The culture is taken from the argument first, then from the constructor's map,
                // then en-GB.
                culture = _domainCultures.ContainsKey(domainId)
                    ? _domainCultures[domainId]
                    : "en-GB"; //Default to english
            }
            
            _domainManager.CreateDomain(metaDomainId, domainId, culture);
            // The configuration manager is reset after CreateDomain so that later reads through it
            // can see the new domain.
            _configurationManager.Reset();
            return GetWriter(domainId);
        }

        /// <summary>
        /// Scans every meta domain in list order and returns the first whose
        /// PCC.Ciceron.SecurityDomain equals domainId, ignoring case.
        /// </summary>
        private string GetMetaDomainIdForDomainId(string domainId)
        {
            if (domainId == _configurationManager.SystemDomain.DomainId)
            {
                return domainId;
            }

            foreach (var metaDomain in _configurationManager.ListDomains())
            {
                var reader = _configurationManager.GetDomainReader(metaDomain.DomainId);
                string domain;
                if (reader.TryGetString("PCC.Ciceron.SecurityDomain", out domain) && domain.Equals(domainId, StringComparison.InvariantCultureIgnoreCase))
                {
                    return metaDomain.DomainId;
                }
            }
            // Never found correct meta domain id -> Domain have not configured well and could be because of an error in case of that. 
            return null;
        }

        /// <summary>
        /// All General-section keys are passed through SafeKey before the fixed prefix is added.
        /// </summary>
        private static string GetValueKey(string key)
        {
            key = ConfigurationItem.SafeKey(key);
            return "LifecareInstaller.Configuration.General." + key;
        }

        private static string GetValueKey(string key, SubSystem subSystem)
        {
            key = ConfigurationItem.SafeKey(key);
            return "LifecareInstaller.Configuration.Systems." + subSystem.ToString().ToLower() + "." + key;
        }

        private static string GetHostValueKey(string key, string hostname)
        {
            hostname = ConfigurationItem.SafeKey(hostname.ToLower());
            return "LifecareInstaller.Configuration.Hosts." + hostname + "." + key;
        }

        /// <summary>
        /// Both the role name and the key go through SafeKey, and the role name must match the one
        /// GetRoleValues builds.
        /// </summary>
        private static string GetRoleValueKey(string key, ServerRole serverRole)
        {
            var roleName = ConfigurationItem.SafeKey(serverRole.ToString());
            key = ConfigurationItem.SafeKey(key);
            return "LifecareInstaller.Configuration.Roles." + roleName + "." + key;
        }

        private static string GetCustomerValueKey(string customerName, string key)
        {
            key = ConfigurationItem.SafeKey(key);
            return "LifecareInstaller.Configuration.Customers." + customerName + ".General." + key;
        }

        /// <summary>
        /// Resolves the security-domain id to its meta domain and throws when none is mapped.
        /// </summary>
        private IConfigurationReader2 GetReader(string domainId)
        {
            var metaDomainId = GetMetaDomainIdForDomainId(domainId);
            if (metaDomainId == null)
            {
                throw new Exception("no meta domain with tss domain " + domainId + " configured");
            }
            return _configurationManager.GetDomainReader(metaDomainId);
        }

        // ReSharper disable UnusedParameter.Local
        private void ValidateServerRoleParameter(ServerRole serverRole)
        // ReSharper restore UnusedParameter.Local
        {
            // Throws when IsDefined returns false for the role. All role getters and adders call
            // this before building a key.
            if (!serverRole.IsDefined())
            {
                throw new Exception(string.Format("Can't use multiple server roles at once (ServerRole={0}).", serverRole));
            }
        }
    }
}
