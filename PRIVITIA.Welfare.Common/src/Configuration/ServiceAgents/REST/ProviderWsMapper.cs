/*
 * Translates between the local configuration model and the remote service's V1, V2 and V3
 * contracts in both directions. Outgoing change sets, user requests, configuration queries and
 * domain listings become contract objects, and incoming configuration values, state list items and
 * domain lists come back as local types. Composite mappers delegate to the single-value and state
 * overloads, so a change to one field mapping reaches every request and response that carries it.
 * Collections are built with ToList or ToArray, so conversion happens at once and a null source
 * collection throws. The state switch keeps Hidden, Visible and ReadOnly unchanged.
 */
using System;
using System.Linq;
using Contract = PRIVITIA.Welfare.Common.Contracts.MetaService;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;
using MetaBindingType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.MetaBindingType;
using ImportCriteria = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ImportCriteria;
using ValueRealm = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ValueRealm;

namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents.REST
{
    internal class ProviderWsMapper
    {
        internal static Contract.V2.SaveChangeSetRequest Map(SaveChangeSetRequest request)
        {
            return new Contract.V2.SaveChangeSetRequest()
            {
                ConfigurationValues = request.ConfigurationValues.Select(Map).ToList(),
                Domain = request.Domain
            };
        }

        /// <summary>
        /// Wraps a contract value in the local state list item, converting Item with the
        /// V1-to-local value mapper and copying Result, ResultMessage and State unchanged; the
        /// overload below does the exact reverse.
        /// </summary>
        internal static StateListItemOfConfigurationValue Map(
            StateListItem<Contract.V1.ConfigurationValue> request)
        {
            return new StateListItemOfConfigurationValue()
            {
                Item = Map(request.Item),
                Result = request.Result,
                ResultMessage = request.ResultMessage,
                State = request.State
            };
        }

        internal static StateListItem<Contract.V1.ConfigurationValue> Map(
            StateListItemOfConfigurationValue request)
        {
            return new StateListItem<Contract.V1.ConfigurationValue>()
            {
                Item = Map(request.Item),
                Result = request.Result,
                ResultMessage = request.ResultMessage,
                State = request.State
            };
        }

        internal static Contract.V2.UserConfigurationRequest Map(UserConfigurationRequest request)
        {
            return new Contract.V2.UserConfigurationRequest()
            {
                ApplicationKey = request.ApplicationKey,
                Domain = request.Domain,
                Identity = request.Identity,
                Key = request.Key,
                KeyValue = request.KeyValue
            };
        }

        /// <summary>
        /// Reverse of the V1-to-local value mapper: Binding and ValueRealm travel as plain ints,
        /// ImportCriteria and Type are cast by number into the contract enums, and State goes
        /// through the switch below.
        /// </summary>
        static Contract.V1.ConfigurationValue Map(ConfigurationValue value)
        {
            return new Contract.V1.ConfigurationValue
            {
                Binding = (int)value.Binding,
                Culture = value.Culture,
                DateTime = value.DateTime,
                Description = value.Description,
                DisplayName = value.DisplayName,
                HasCulture = value.HasCulture,
                ImportCriteria = (Contract.V1.ImportCriteria)value.ImportCriteria,
                IsSystemValue = value.IsSystemValue,
                ItemId = value.ItemId,
                Key = value.Key,
                MetaKeyField = value.MetaKeyField,
                State = Map(value.State),
                ToolTipText = value.ToolTipText,
                Type = (Contract.V1.ConfigurationValueType)value.Type,
                User = value.User,
                ValidateInfo = value.ValidateInfo,
                Value = value.Value,
                ValueRealm = (int)value.ValueRealm,
                ValueSelectionList = value.ValueSelectionList
            };
        }

        internal static Contract.V1.State Map(State state)
        {
            switch (state)
            {
                case State.Hidden:
                    return Contract.V1.State.Hidden;
                case State.Visible:
                    return Contract.V1.State.Visible;
                case State.ReadOnly:
                    return Contract.V1.State.ReadOnly;
                // Any undefined state falls back to Hidden. State is the contract's V1 State, so this
                // one switch maps both ways.
                default:
                    return Contract.V1.State.Hidden;
            }
        }

        /// <summary>
        /// Numeric casts into the local enums keep any number unchanged, even one with no named
        /// member, while State is always normalised to one of three values.
        /// </summary>
        static internal ConfigurationValue Map(Contract.V1.ConfigurationValue value)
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

        static internal Contract.V3.GetConfigurationRequest Map(GetConfigurationRequest request)
        {
            return new Contract.V3.GetConfigurationRequest()
            {
                Culture = request.Culture,
                Domain = request.Domain,
                Key = request.Key,
                Levels = -1,
                UiCulture = request.UiCulture
            };
        }

        static internal GetConfigurationResponse Map(
            Contract.V3.GetConfigurationResponse response)
        {
            return new GetConfigurationResponse()
            {
                ConfigurationValues = response.ConfigurationValues.Select(Map).ToArray()
            };
        }

        static internal Contract.V3.ListDomainsRequest Map(ListDomainsRequest request)
        {
            // Only Domain is carried over.
            return new Contract.V3.ListDomainsRequest()
            {
                Domain = request.Domain
            };
        }

        static internal ConfigurationDomainInfo Map(Contract.V3.ConfigurationDomainInfo info)
        {
            return new ConfigurationDomainInfo()
            {
                CSSDomain = info.CssDomain,
                DomainDescription = info.DomainDescription,
                DomainId = info.DomainId,
                DomainName = info.DomainName
            };
        }

        static internal ListDomainsResponse Map(Contract.V3.ListDomainsResponse listDomainsResponse)
        {
            return new ListDomainsResponse()
            {
                Domains = listDomainsResponse.Domains.Select(Map).ToArray()
            };
        }
    }
}
