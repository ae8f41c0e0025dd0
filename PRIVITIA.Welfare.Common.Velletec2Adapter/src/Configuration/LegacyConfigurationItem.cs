/*
 * Presents a legacy configuration item through the Velletec IConfigurationItem interface. Every
 * property is read live from the wrapped item, and its type and state are converted by the two
 * mapper types.
 */
using System;
using System.Linq;
using Velletec.MetaService.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    public class LegacyConfigurationItem : IConfigurationItem
    {
        private readonly global::PRIVITIA.Welfare.Common.Configuration.ConfigurationItem _configurationItem;

        public LegacyConfigurationItem(global::PRIVITIA.Welfare.Common.Configuration.ConfigurationItem configurationItem)
        {
            _configurationItem = configurationItem ?? throw new ArgumentNullException(nameof(configurationItem));
        }

        public string Name => _configurationItem.Name;
        public string Key => _configurationItem.Key;

        public ConfigurationValueType Type => LegacyConfigurationValueTypeMapper.Convert(_configurationItem.Type);

        public string Value => _configurationItem.RawValue;

        public Visibility Visibility => LegacyVisibilityMapper.Convert(_configurationItem.State);

        /// <summary>
        /// Level is the count of dot-separated segments in the key: "Mail.Smtp.Host" has two dots,
        /// so its level is 3, and a key without dots is level 1.
        /// </summary>
        public int Level => Key.Count(c => c == '.') + 1;
    }
}
