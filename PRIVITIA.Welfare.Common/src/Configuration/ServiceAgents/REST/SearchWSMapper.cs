/*
 * Converts search requests and responses between the unqualified types in this code's enclosing
 * namespaces and the Contracts.MetaService.V1 types. Requests and configuration values are
 * converted to the contract form, and responses come back the other way through a private
 * ConfigurationValue overload. Most enum fields are copied by numeric cast, so those rely on both
 * enum sets sharing numbers. SearchType and State are matched member by member.
 */
using System;
using System.Linq;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1;

namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents.REST
{
    internal class SearchWSMapper
    {
        /// <summary>
        /// TypeList is projected element by element into a new list, so a null TypeList throws from
        /// LINQ.
        /// </summary>
        internal static Contracts.MetaService.V1.SearchRequest Map(SearchRequest request)
        {
            return new Contracts.MetaService.V1.SearchRequest
            {
                Domain = request.Domain,
                Culture = request.Culture,
                Keyword = request.Keyword,
                Path = request.Path,
                SearchGrandChildren = request.SearchGrandChildren,
                SearchOnType = Map(request.SearchOnType),
                TypeList = (from x in request.TypeList
                            select Map(x)).ToList()
            };
        }

        /// <summary>
        /// Each contract ConfigurationValue goes through the private Map below into a new array,
        /// and a null ConfigurationValues throws.
        /// </summary>
        internal static SearchResponse Map(Contracts.MetaService.V1.SearchResponse response)
        {
            return new SearchResponse
            {
                ConfigurationValues = (from x in response.ConfigurationValues
                                       select Map(x)).ToArray()
            };
        }

        /// <summary>
        /// Binding and ValueRealm become plain ints, which keeps any combined flag bits.
        /// ImportCriteria and Type are cast by their numeric value.
        /// </summary>
        internal static Contracts.MetaService.V1.ConfigurationValue Map(ConfigurationValue value)
        {
            return new Contracts.MetaService.V1.ConfigurationValue
            {
                Binding = (int)value.Binding,
                Culture = value.Culture,
                DateTime = value.DateTime,
                Description = value.Description,
                DisplayName = value.DisplayName,
                HasCulture = value.HasCulture,
                ImportCriteria = (Contracts.MetaService.V1.ImportCriteria)value.ImportCriteria,
                IsSystemValue = value.IsSystemValue,
                ItemId = value.ItemId,
                Key = value.Key,
                MetaKeyField = value.MetaKeyField,
                State = Map(value.State),
                ToolTipText = value.ToolTipText,
                Type = (Contracts.MetaService.V1.ConfigurationValueType)value.Type,
                User = value.User,
                ValidateInfo = value.ValidateInfo,
                Value = value.Value,
                ValueRealm = (int)value.ValueRealm,
                ValueSelectionList = value.ValueSelectionList
            };
        }

        /// <summary>
        /// This is a numeric cast, so a value with no counterpart passes through as the same number
        /// instead of being rejected.
        /// </summary>
        internal static Contracts.MetaService.V1.ConfigurationValueType Map(ConfigurationValueType configurationValueType)
        {
            return (Contracts.MetaService.V1.ConfigurationValueType)configurationValueType;
        }

        /// <summary>
        /// Members are matched by name, so the two enums may number their members differently. Any
        /// value not listed throws ArgumentException with the value's name as the message.
        /// </summary>
        internal static Contracts.MetaService.V1.SearchType Map(SearchType searchType)
        {
            switch (searchType)
            {
                case SearchType.Node:
                    return Contracts.MetaService.V1.SearchType.Node;
                case SearchType.Key:
                    return Contracts.MetaService.V1.SearchType.Key;
                case SearchType.Value:
                    return Contracts.MetaService.V1.SearchType.Value;
                case SearchType.All:
                    return Contracts.MetaService.V1.SearchType.All;
                case SearchType.DisplayName:
                    return Contracts.MetaService.V1.SearchType.DisplayName;
                case SearchType.DisplayNameOrKey:
                    return Contracts.MetaService.V1.SearchType.DisplayNameOrKey;
                default:
                    throw new ArgumentException(searchType.ToString(), "searchType");
            }
        }

        /// <summary>
        /// Only ReadOnly and Visible are mapped by name; every other value, including undefined
        /// ones, becomes Hidden.
        /// </summary>
        private static Contracts.MetaService.V1.State Map(State state)
        {
            switch (state)
            {
                case State.ReadOnly:
                    return Contracts.MetaService.V1.State.ReadOnly;
                case State.Visible:
                    return Contracts.MetaService.V1.State.Visible;
                default:
                    return Contracts.MetaService.V1.State.Hidden;
            }
        }

        /// <summary>
        /// Reverse of the public ConfigurationValue map: the ints are cast back to the flags enums,
        /// so combined bits are kept.
        /// </summary>
        private static ConfigurationValue Map(Contracts.MetaService.V1.ConfigurationValue value)
        {
            return new ConfigurationValue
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
    }
}
