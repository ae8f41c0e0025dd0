/*
 * Converts configuration values from the remote service's V1 and V3 contracts, and local
 * ConfigurationValue objects, into local ConfigurationRootBase.Value records or configuration
 * items. Each list overload maps element by element through a single-item overload. Every contract
 * state goes through the one V1 state switch, which turns anything unrecognised into Hidden. Type,
 * Binding, ImportCriteria and ValueRealm are converted by numeric cast, so the local and contract
 * enums must keep matching numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Contract = PRIVITIA.Welfare.Common.Contracts.MetaService;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;
using MetaBindingType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.MetaBindingType;
using ImportCriteria = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ImportCriteria;
using ValueRealm = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ValueRealm;

namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents.V3
{
    internal static class ProviderWsMapper
    {
         /// <summary>
         /// The Select is deferred, so nothing is mapped until the result is enumerated, and each
         /// enumeration builds fresh Value objects.
         /// </summary>
         internal static IEnumerable<ConfigurationRootBase.Value> Map(IEnumerable<ConfigurationValue> configurationValues)
         {
             return configurationValues.Select(value => Map(value));
         }

        static private ConfigurationRootBase.Value Map(ConfigurationValue configurationValue)
        {
            return new ConfigurationRootBase.Value()
            {
                Key = configurationValue.Key,
                ValueStr = configurationValue.Value,
                State = configurationValue.State,
                Type = configurationValue.Type
            };
        }

        internal static IEnumerable<ConfigurationRootBase.Value> Map(
            IEnumerable<Contract.V3.ConfigurationValueTiny> configurationValues)
        {
            // Calls MapValue rather than Map, because Map with a ConfigurationValueTiny resolves
            // to the overload returning IConfigurationItem, which would not fit the declared
            // element type.
            return configurationValues.Select(value => MapValue(value));
        }
   
        /// <summary>
        /// Builds a configuration item through ConfigurationRootBase.CreateConfigurationItem
        /// instead of a plain Value record, and converts the state with the switch below.
        /// </summary>
        internal static IConfigurationItem Map(Contract.V3.ConfigurationValueTiny configurationValue)
        {
            return ConfigurationRootBase.CreateConfigurationItem(
                configurationValue.Key, 
                configurationValue.Value, 
                (ConfigurationValueType)configurationValue.Type, 
                Map(configurationValue.State));
        }

        static private ConfigurationRootBase.Value MapValue(Contract.V3.ConfigurationValueTiny configurationValue)
        {
            return new ConfigurationRootBase.Value()
            {
                Key = configurationValue.Key,
                ValueStr = configurationValue.Value,
                State = Map(configurationValue.State),
                Type = (ConfigurationValueType)configurationValue.Type
            };
        }

        internal static State Map(Contract.V1.State state)
        {
            switch (state)
            {
                case Contract.V1.State.Hidden:
                    return State.Hidden;
                case Contract.V1.State.Visible:
                    return State.Visible;
                case Contract.V1.State.ReadOnly:
                    return State.ReadOnly;
                // Any other value, such as a number cast into the enum with no named member, is
                // treated as Hidden.
                default:
                    return State.Hidden;
            }
        }

        /// <summary>
        /// Copies every field; only State goes through the switch, while the enum fields are cast
        /// by number, so a number with no named member is kept unchanged.
        /// </summary>
        static ConfigurationValue Map(Contract.V1.ConfigurationValue value)
        {
            return new ConfigurationValue()
            {
                Binding = (MetaBindingType)value.Binding,
                Culture = value.Culture,
                DateTime = value.DateTime,
                Description = value.Description,
                DisplayName = value.DisplayName,
                HasCulture = value.HasCulture,
                ImportCriteria = (ImportCriteria)value.ImportCriteria,
                IsSystemValue = value.IsSystemValue,
                ItemId = value.ItemId,
                Key = value.Key,
                MetaKeyField = value.MetaKeyField,
                State = Map(value.State),
                ToolTipText = value.ToolTipText,
                Type = (ConfigurationValueType)value.Type,
                User = value.User,
                ValidateInfo = value.ValidateInfo,
                Value = value.Value,
                ValueRealm = (ValueRealm)value.ValueRealm,
                ValueSelectionList = value.ValueSelectionList
            };
        }

        static internal IEnumerable<ConfigurationValue> Map(IEnumerable<Contract.V1.ConfigurationValue> values)
        {
            return values.Select(value => Map(value));
        }
    }
}
