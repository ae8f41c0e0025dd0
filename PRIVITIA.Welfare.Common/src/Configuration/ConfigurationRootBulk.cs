using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// The values of one domain as seen through a bulk cache shared by all domains of a culture
    /// (meta service API version 4 and later).
    /// </summary>
    internal class ConfigurationRootBulk : IConfigurationRoot
    {
        readonly ConfigurationRootBulkCache _cache;
        readonly string _domainId;

        public ConfigurationRootBulk(ConfigurationRootBulkCache cache, string domainId)
        {
            _cache = cache;
            _domainId = domainId;
        }

        public ConfigurationItem Root => _cache.GetConfigurationItemRoot(_domainId);

        public int ValueCount => ConfigurationRootBulkCache.GetValueCount(_domainId);

        public bool ContainsKey(string key) => _cache.ContainsKey(_domainId, key);

        public ConfigurationItem GetConfigurationItem(string key) => _cache.GetConfigurationItem(_domainId, key);

        public void Clear(string keyFilter) => _cache.Clear(_domainId, keyFilter);
    }

    /// <summary>
    /// A node item of the bulk cache, holding the children merged from the system and the domain values.
    /// </summary>
    public class ConfigurationNodeItemBulk : ConfigurationNodeItem
    {
        public ConfigurationNodeItemBulk(string name, string key, State state, IEnumerable<ConfigurationItem> children)
            : base(name, key, state)
        {
            Items.AddRange(children);
        }
    }

    /// <summary>
    /// One level of the key tree of a BulkConfigurationNode: Item is set where the key holds a value,
    /// State where a node state was given (or the level has children).
    /// </summary>
    public class BulkConfigurationTreeNode
    {
        public BulkConfigurationTreeNode(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public State? State { get; set; }

        public IConfigurationItem Item { get; set; }

        public Dictionary<string, BulkConfigurationTreeNode> Children { get; set; }
    }

    /// <summary>
    /// A value read from a meta xml file for the bulk cache.
    /// </summary>
    public class BulkConfigurationValue : IConfigurationFileValue
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public ConfigurationValueType Type { get; set; }

        public static explicit operator ConfigurationValueTiny(BulkConfigurationValue value)
        {
            return new ConfigurationValueTiny
            {
                Key = value.Key,
                Value = value.Value,
                Type = value.Type,
                State = State.Hidden
            };
        }
    }
}
