// Stand-in for the meta service's store (its database): configuration domains, meta keys with their
// attributes, values per domain, key and culture, and user configuration, in memory. It can be seeded from a
// meta xml file in the format 001's file:// source reads (nested element names make the keys, ValueType
// attributes the types); the seed's values go to the system domain "*" under keys declared for them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using PRIVITIA.Welfare.Common.Meta;
using Agents = PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using V1 = PRIVITIA.Welfare.Common.Contracts.MetaService.V1;
using ItemResult = PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ItemResult;
using ItemState = PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ItemState;

namespace MetaService
{
    /// <summary>
    /// Keeps all state in memory behind one lock: a domain table, a case-insensitive meta key
    /// table, a flat list of stored values that is scanned linearly, and a user configuration map
    /// whose keys join domain, identity, application and key with newlines. A value key finds its
    /// meta key by exact name first, then by the "*" pattern with the same segment count and the
    /// fewest wildcards. The save methods write Result and ResultMessage onto the items passed in
    /// and return those same objects; SaveChangeSet also overwrites each value's Type and
    /// HasCulture from its meta key. Values of keys without HasCulture, or given no culture, are
    /// stored under "*-*". Deleting a domain or a meta key also removes its stored values, and
    /// changing a domain id moves its values to the new id.
    /// </summary>
    public class MetaStore
    {
        public const string SystemDomainId = "*";
        public const string AnyCulture = "*-*";

        public class Domain
        {
            public string Id, Name, Description, TssDomainId, DefaultCulture;
        }

        public class StoredValue
        {
            public string Domain, Key, Culture, Value;
            public V1.State State;
            public DateTime Changed;
        }

        readonly object _lock = new object();
        readonly Dictionary<string, Domain> _domains = new Dictionary<string, Domain>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, MetaKey> _keys = new Dictionary<string, MetaKey>(StringComparer.OrdinalIgnoreCase);
        readonly List<StoredValue> _values = new List<StoredValue>();
        readonly Dictionary<string, string> _userConfiguration = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        class SeedValue : IConfigurationFileValue
        {
            public string Key { get; set; }
            public string Value;
            public string Type;
        }

        /// <summary>Reads a meta xml file: each value is stored in the system domain, its key declared with the file's type.</summary>
        public void LoadMetaXml(string path)
        {
            IEnumerable<SeedValue> seed;
            using (var stream = File.OpenRead(path))
                seed = new ConfigurationFileReader<SeedValue>().Read(stream, (key, value, type) => new SeedValue { Key = key, Value = value, Type = type }).ToList();
            lock (_lock)
            {
                foreach (var value in seed)
                {
                    V1.ConfigurationValueType v1Type;
                    ConfigurationValueType type;
                    // V3 has the first members of V1 (same numbers); V1's names include aliases ("Number" for Int)
                    type = Enum.TryParse(value.Type, out v1Type) && Enum.IsDefined(typeof(ConfigurationValueType), (int)v1Type)
                        ? (ConfigurationValueType)(int)v1Type : ConfigurationValueType.String;
                    if (!_keys.ContainsKey(value.Key))
                        _keys[value.Key] = new MetaKey { Key = value.Key, Type = type, Binding = MetaBindingType.Internal, ValueRealm = ValueRealm.System | ValueRealm.Domain, Digest = "0" };
                    Put(SystemDomainId, value.Key, AnyCulture, value.Value, V1.State.Hidden);
                }
            }
        }

        // ---- domains

        public bool IsDomain(string domainId)
        {
            lock (_lock)
                return domainId == SystemDomainId || (domainId != null && _domains.ContainsKey(domainId));
        }

        public List<Domain> ListDomains()
        {
            lock (_lock)
                return _domains.Values.OrderBy(d => d.Id, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public MetaServiceResult CreateDomain(CreateDomainRequest request)
        {
            lock (_lock)
            {
                if (string.IsNullOrWhiteSpace(request.DomainId) || request.DomainId == SystemDomainId)
                    return Result(MetaServiceResultCode.Failure, "Invalid domain id '" + request.DomainId + "'");
                if (_domains.ContainsKey(request.DomainId))
                    return Result(MetaServiceResultCode.Failure, "Domain " + request.DomainId + " already exists");
                _domains[request.DomainId] = new Domain
                {
                    Id = request.DomainId,
                    Name = request.DomainName,
                    Description = request.DomainDescription,
                    TssDomainId = request.TssDomainId,
                    DefaultCulture = request.DefaultCulture
                };
                return Result(MetaServiceResultCode.Success, "Domain " + request.DomainId + " created");
            }
        }

        public MetaServiceResult DeleteDomain(string domainId)
        {
            lock (_lock)
            {
                if (domainId == null || !_domains.Remove(domainId))
                    return Result(MetaServiceResultCode.Failure, "Unknown domain " + domainId);
                int removed = _values.RemoveAll(v => string.Equals(v.Domain, domainId, StringComparison.OrdinalIgnoreCase));
                return Result(MetaServiceResultCode.Success, "Domain " + domainId + " deleted with " + removed + " value(s)");
            }
        }

        public MetaServiceResult RenameDomain(RenameDomainRequest request)
        {
            lock (_lock)
            {
                Domain domain;
                if (request.DomainId == null || !_domains.TryGetValue(request.DomainId, out domain))
                    return Result(MetaServiceResultCode.Failure, "Unknown domain " + request.DomainId);
                domain.Name = request.DomainName;
                domain.Description = request.DomainDescription;
                domain.TssDomainId = request.TssDomainId;
                return Result(MetaServiceResultCode.Success, "Domain " + domain.Id + " renamed to " + domain.Name);
            }
        }

        public MetaServiceResult RenameDomainId(string oldId, string newId)
        {
            lock (_lock)
            {
                Domain domain;
                if (oldId == null || !_domains.TryGetValue(oldId, out domain))
                    return Result(MetaServiceResultCode.Failure, "Unknown domain " + oldId);
                if (string.IsNullOrWhiteSpace(newId) || newId == SystemDomainId || _domains.ContainsKey(newId))
                    return Result(MetaServiceResultCode.Failure, "Domain id " + newId + " cannot be used");
                _domains.Remove(oldId);
                domain.Id = newId;
                _domains[newId] = domain;
                foreach (var value in _values.Where(v => string.Equals(v.Domain, oldId, StringComparison.OrdinalIgnoreCase)))
                    value.Domain = newId;
                return Result(MetaServiceResultCode.Success, "Domain " + oldId + " is now " + newId);
            }
        }

        // ---- meta keys

        /// <summary>Adds (or changes) and deletes meta keys; each item gets its result.</summary>
        public List<StateListItem<MetaKey>> SaveMetaKeys(IEnumerable<StateListItem<MetaKey>> items)
        {
            var result = new List<StateListItem<MetaKey>>();
            lock (_lock)
            {
                foreach (var item in items ?? Enumerable.Empty<StateListItem<MetaKey>>())
                {
                    var key = item.Item?.Key;
                    if (!IsValidKey(key))
                        SetResult(item, ItemResult.Failed_DataValidation, "Invalid meta key '" + key + "'");
                    else if (item.State == ItemState.Deleted)
                    {
                        if (!_keys.Remove(key))
                            SetResult(item, ItemResult.Failed_DoesNotExist, "Meta key " + key + " does not exist");
                        else
                        {
                            int removed = _values.RemoveAll(v => string.Equals(v.Key, key, StringComparison.OrdinalIgnoreCase)
                                || (key.Contains("*") && Matches(key, v.Key) && FindKey(v.Key) == null));
                            SetResult(item, ItemResult.Succeeded, "Meta key " + key + " deleted with " + removed + " value(s)");
                        }
                    }
                    else
                    {
                        bool existed = _keys.ContainsKey(key);
                        _keys[key] = new MetaKey
                        {
                            Key = key,
                            Type = item.Item.Type,
                            Binding = item.Item.Binding,
                            HasCulture = item.Item.HasCulture,
                            ValueRealm = item.Item.ValueRealm,
                            Digest = item.Item.Digest,
                            Level = key.Split('.').Length
                        };
                        SetResult(item, ItemResult.Succeeded, "Meta key " + key + (existed ? " changed" : " added"));
                    }
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>The meta keys at and below the parent key (only its children without grandchildren), of the type (Undefined: any type).</summary>
        public List<MetaKey> LoadMetaKeys(string parentKey, ConfigurationValueType type, bool showGrandChildren)
        {
            lock (_lock)
            {
                int parentLevel = string.IsNullOrEmpty(parentKey) ? 0 : parentKey.Split('.').Length;
                return _keys.Values
                    .Where(k => string.IsNullOrEmpty(parentKey) || IsMatchOrBelow(parentKey, k.Key))
                    .Where(k => showGrandChildren || k.Key.Split('.').Length <= parentLevel + 1)
                    .Where(k => type == ConfigurationValueType.Undefined || k.Type == type)
                    .OrderBy(k => k.Key, StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }
        }

        // ---- values

        /// <summary>
        /// Saves a change set in a domain. An added or changed value needs a meta key (else Failed_DoesNotExist) whose realm allows the domain,
        /// and a value its type reads; AddValueOnce keeps a value already there; SetValueState changes only the state.
        /// A deleted value with no culture deletes the key's values in all cultures.
        /// </summary>
        public Agents.StateListItemOfConfigurationValue[] SaveChangeSet(string domainId, IEnumerable<Agents.StateListItemOfConfigurationValue> items)
        {
            var result = new List<Agents.StateListItemOfConfigurationValue>();
            lock (_lock)
            {
                foreach (var item in items ?? Enumerable.Empty<Agents.StateListItemOfConfigurationValue>())
                {
                    Save(domainId, item);
                    result.Add(item);
                }
            }
            return result.ToArray();
        }

        void Save(string domainId, Agents.StateListItemOfConfigurationValue item)
        {
            var value = item.Item;
            var metaKey = value == null ? null : FindKey(value.Key);
            if (metaKey == null)
            {
                // Failed_DoesNotExist: what 001's ConfigurationSerializer2 (ignoreMetaKeyDoesNotExist) skips
                SetResult(item, ItemResult.Failed_DoesNotExist, "No meta key for " + value?.Key);
                return;
            }
            var realm = domainId == SystemDomainId ? ValueRealm.System : ValueRealm.Domain;
            if ((metaKey.ValueRealm & realm) == 0)
            {
                SetResult(item, ItemResult.RuleViolation, "Meta key " + metaKey.Key + " takes no " + realm + " values");
                return;
            }

            // ConfigurationSerializer2 deletes a list (type List) before it writes the list's items again
            bool list = value.Type == V1.ConfigurationValueType.List;
            value.Type = ToV1(metaKey.Type);
            value.HasCulture = metaKey.HasCulture;
            string culture = metaKey.HasCulture && !string.IsNullOrEmpty(value.Culture) && value.Culture != "*" ? value.Culture : AnyCulture;

            if (item.State == Agents.ItemState.Deleted)
            {
                int removed = list
                    ? _values.RemoveAll(v => string.Equals(v.Domain, domainId, StringComparison.OrdinalIgnoreCase) && IsMatchOrBelow(value.Key, v.Key))
                    : _values.RemoveAll(v => Is(v, domainId, value.Key) && (string.IsNullOrEmpty(value.Culture) || v.Culture == culture));
                SetResult(item, removed == 0 && !list ? ItemResult.RuleViolation : ItemResult.Succeeded,
                    removed == 0 ? "No value of " + value.Key + " to remove" : removed + " value(s) of " + value.Key + " removed");
                return;
            }

            var stored = _values.FirstOrDefault(v => Is(v, domainId, value.Key) && v.Culture == culture);
            if (value.ImportCriteria == V1.ImportCriteria.SetValueState)
            {
                if (stored == null)
                    SetResult(item, ItemResult.RuleViolation, "No value of " + value.Key + " to set the state of");
                else
                {
                    stored.State = value.State;
                    SetResult(item, ItemResult.Succeeded, "State of " + value.Key + " set to " + value.State);
                }
                return;
            }
            if (value.ImportCriteria == V1.ImportCriteria.AddValueOnce && stored != null)
            {
                SetResult(item, ItemResult.Succeeded, "Value of " + value.Key + " kept");
                return;
            }
            string error = CheckValue(metaKey.Type, value.Value);
            if (error != null)
            {
                SetResult(item, ItemResult.Failed, value.Key + ": " + error);
                return;
            }
            Put(domainId, value.Key, culture, value.Value, value.State);
            SetResult(item, ItemResult.Succeeded, "Value of " + value.Key + (stored == null ? " added" : " changed"));
        }

        void Put(string domainId, string key, string culture, string value, V1.State state)
        {
            var stored = _values.FirstOrDefault(v => Is(v, domainId, key) && v.Culture == culture);
            if (stored == null)
            {
                stored = new StoredValue { Domain = domainId, Key = key, Culture = culture };
                _values.Add(stored);
            }
            stored.Value = value ?? string.Empty;
            stored.State = state;
            stored.Changed = DateTime.Now;
        }

        /// <summary>
        /// The values a domain reads below a search key ("Common.*", or one key), in the UI culture: the domain's
        /// own value where it has one, else the system domain's (fallback); per key the UI culture's value, else its
        /// language's, else the culture-free one.
        /// </summary>
        public List<Agents.ConfigurationValue> Read(string domainId, string searchKey, string uiCulture, bool fallback)
        {
            lock (_lock)
            {
                var domains = fallback && domainId != SystemDomainId ? new[] { domainId, SystemDomainId } : new[] { domainId };
                var result = new List<Agents.ConfigurationValue>();
                foreach (var group in _values.Where(v => domains.Contains(v.Domain, StringComparer.OrdinalIgnoreCase) && IsSearchMatch(searchKey, v.Key))
                    .GroupBy(v => v.Key, StringComparer.OrdinalIgnoreCase))
                {
                    var chosen = domains.Select(d => Choose(group.Where(v => string.Equals(v.Domain, d, StringComparison.OrdinalIgnoreCase)), uiCulture))
                        .FirstOrDefault(v => v != null);
                    if (chosen != null)
                        result.Add(ToValue(chosen));
                }
                return result.OrderBy(v => v.Key, StringComparer.OrdinalIgnoreCase).ToList();
            }
        }

        /// <summary>All values a domain holds itself (every culture), or those of one key in one culture.</summary>
        public List<Agents.ConfigurationValue> Values(string domainId, string key = null, string culture = null)
        {
            lock (_lock)
                return _values.Where(v => string.Equals(v.Domain, domainId, StringComparison.OrdinalIgnoreCase))
                    .Where(v => key == null || IsSearchMatch(key, v.Key))
                    .Where(v => string.IsNullOrEmpty(culture) || v.Culture == culture)
                    .OrderBy(v => v.Key, StringComparer.OrdinalIgnoreCase).ThenBy(v => v.Culture)
                    .Select(ToValue).ToList();
        }

        /// <summary>
        /// The values a domain holds itself below the search key, as the value filter picks them for the UI culture:
        /// Visible the value a reader in the culture sees per key, Culture the culture's values, Language the values of
        /// the culture's language (any country), Country the culture-free values, AllValues and Ignore the culture-free
        /// values and the culture's.
        /// </summary>
        public List<Agents.ConfigurationValue> Projection(string domainId, string searchKey, string uiCulture, ValueFilter filter)
        {
            if (filter == ValueFilter.Visible)
                return Read(domainId, searchKey, uiCulture, false);
            Func<string, string> language = c => c.Split('-')[0];
            return Values(domainId, searchKey).Where(v =>
                filter == ValueFilter.Country ? v.Culture == AnyCulture
                : filter == ValueFilter.Culture ? string.Equals(v.Culture, uiCulture, StringComparison.OrdinalIgnoreCase)
                : filter == ValueFilter.Language ? v.Culture != AnyCulture && uiCulture != null && string.Equals(language(v.Culture), language(uiCulture), StringComparison.OrdinalIgnoreCase)
                : v.Culture == AnyCulture || string.Equals(v.Culture, uiCulture, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>The meta key a value key is stored under, or null.</summary>
        public MetaKey MetaKeyOf(string key)
        {
            lock (_lock)
                return FindKey(key);
        }

        /// <summary>The domains with values below the search key (the system domain first).</summary>
        public List<string> DomainsWithValues(string searchKey)
        {
            lock (_lock)
                return _values.Where(v => IsSearchMatch(searchKey, v.Key)).Select(v => v.Domain).Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(d => d == SystemDomainId ? 0 : 1).ToList();
        }

        // ---- user configuration

        static string UserKey(string domain, string identity, string application, string key)
        {
            return string.Join("\n", domain, identity, application, key);
        }

        public string ReadUserConfiguration(string domain, string identity, string application, string key)
        {
            lock (_lock)
            {
                string value;
                return _userConfiguration.TryGetValue(UserKey(domain, identity, application, key), out value) ? value : null;
            }
        }

        public void WriteUserConfiguration(string domain, string identity, string application, string key, string value)
        {
            lock (_lock)
                _userConfiguration[UserKey(domain, identity, application, key)] = value;
        }

        /// <summary>Removes the user configuration matching the request's non-empty fields in its domain.</summary>
        public int RemoveUserConfiguration(string domain, string identity, string application, string key)
        {
            lock (_lock)
            {
                var wanted = new[] { domain, identity, application, key };
                var matching = _userConfiguration.Keys.Where(k =>
                {
                    var parts = k.Split('\n');
                    return Enumerable.Range(0, 4).All(i => string.IsNullOrEmpty(wanted[i]) || string.Equals(parts[i], wanted[i], StringComparison.OrdinalIgnoreCase));
                }).ToList();
                matching.ForEach(k => _userConfiguration.Remove(k));
                return matching.Count;
            }
        }

        // ---- helpers

        Agents.ConfigurationValue ToValue(StoredValue stored)
        {
            var metaKey = FindKey(stored.Key);
            return new Agents.ConfigurationValue
            {
                Key = stored.Key,
                Value = stored.Value,
                Culture = stored.Culture,
                State = stored.State,
                DateTime = stored.Changed,
                Type = metaKey == null ? V1.ConfigurationValueType.String : ToV1(metaKey.Type),
                HasCulture = metaKey != null && metaKey.HasCulture,
                // the V1 contract knows fewer bindings and realms than V3: those it lacks stay unset
                Binding = metaKey != null && Enum.IsDefined(typeof(V1.MetaBindingType), (int)metaKey.Binding) ? (V1.MetaBindingType)(int)metaKey.Binding : default(V1.MetaBindingType),
                ValueRealm = metaKey != null && Enum.IsDefined(typeof(V1.ValueRealm), (int)metaKey.ValueRealm) ? (V1.ValueRealm)(int)metaKey.ValueRealm : default(V1.ValueRealm),
                IsSystemValue = stored.Domain == SystemDomainId,
                MetaKeyField = metaKey?.Key
            };
        }

        static StoredValue Choose(IEnumerable<StoredValue> values, string uiCulture)
        {
            var list = values.ToList();
            string language = string.IsNullOrEmpty(uiCulture) ? null : uiCulture.Split('-')[0];
            return list.FirstOrDefault(v => string.Equals(v.Culture, uiCulture, StringComparison.OrdinalIgnoreCase))
                ?? list.FirstOrDefault(v => language != null && string.Equals(v.Culture, language, StringComparison.OrdinalIgnoreCase))
                ?? list.FirstOrDefault(v => v.Culture == AnyCulture);
        }

        static bool Is(StoredValue v, string domainId, string key)
        {
            return string.Equals(v.Domain, domainId, StringComparison.OrdinalIgnoreCase) && string.Equals(v.Key, key, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The meta key of a value key: the key itself, else a pattern whose "*" segments match any segment.</summary>
        MetaKey FindKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            MetaKey metaKey;
            if (_keys.TryGetValue(key, out metaKey))
                return metaKey;
            return _keys.Values.Where(k => k.Key.Contains("*") && Matches(k.Key, key))
                .OrderBy(k => k.Key.Count(c => c == '*')).FirstOrDefault();
        }

        static bool Matches(string pattern, string key)
        {
            var p = pattern.Split('.');
            var k = key.Split('.');
            return p.Length == k.Length && p.Zip(k, (a, b) => a == "*" || string.Equals(a, b, StringComparison.OrdinalIgnoreCase)).All(x => x);
        }

        static bool IsMatchOrBelow(string prefix, string key)
        {
            return string.Equals(prefix, key, StringComparison.OrdinalIgnoreCase) || key.StartsWith(prefix + ".", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>"A.*" finds A and everything below it, "*" everything, any other key itself.</summary>
        public static bool IsSearchMatch(string searchKey, string key)
        {
            if (string.IsNullOrEmpty(searchKey) || searchKey == "*")
                return true;
            if (searchKey.EndsWith(".*"))
                return IsMatchOrBelow(searchKey.Substring(0, searchKey.Length - 2), key);
            return string.Equals(searchKey, key, StringComparison.OrdinalIgnoreCase);
        }

        static bool IsValidKey(string key)
        {
            return !string.IsNullOrEmpty(key) && key.Split('.').All(s => s.Length > 0 && !s.Any(char.IsWhiteSpace));
        }

        static string CheckValue(ConfigurationValueType type, string value)
        {
            switch (type)
            {
                case ConfigurationValueType.Int:
                    int i;
                    return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? null : "'" + value + "' is no Int";
                case ConfigurationValueType.Bool:
                    bool b;
                    return bool.TryParse(value, out b) ? null : "'" + value + "' is no Bool";
                case ConfigurationValueType.DateTime:
                    DateTime d;
                    return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? null : "'" + value + "' is no DateTime";
                default:
                    return null;
            }
        }

        static V1.ConfigurationValueType ToV1(ConfigurationValueType type)
        {
            return (V1.ConfigurationValueType)(int)type;
        }

        static void SetResult(StateListItem<MetaKey> item, ItemResult result, string message)
        {
            item.Result = result;
            item.ResultMessage = message;
        }

        static void SetResult(Agents.StateListItemOfConfigurationValue item, ItemResult result, string message)
        {
            item.Result = result;
            item.ResultMessage = message;
        }

        static MetaServiceResult Result(MetaServiceResultCode code, string text)
        {
            return new MetaServiceResult(code) { Text = text };
        }
    }
}
