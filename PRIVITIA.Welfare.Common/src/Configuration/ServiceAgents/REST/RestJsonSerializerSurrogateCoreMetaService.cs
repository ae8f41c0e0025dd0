/*
 * Lets a serializer that supports IDataContractSurrogate (DataContractSerializer or
 * DataContractJsonSerializer) exchange meta-service contract objects in a string-based shape:
 * enums travel as their names, flag enums as name lists, and DateTime as round-trip "o" text.
 * GetDataContractType tells the serializer which nested surrogate class stands in for each
 * contract type. GetObjectToSerialize copies a contract object into that surrogate before it is
 * written, and GetDeserializedObject rebuilds the contract object from a surrogate after it is
 * read. The three methods cover the same set of types, so adding or removing a type means changing
 * all three together. The class holds no state, so one instance can serve any number of calls.
 */
using System;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.Serialization;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;

namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents.REST
{
    internal class RestJsonSerializerSurrogateCoreMetaService : IDataContractSurrogate
    {
        /// <summary>
        /// Wire shape of MetaKey: Type, Binding and ValueRealm are strings holding enum names, and
        /// the other members are copied as they are.
        /// </summary>
        [DataContract]
        private class MetaKeySurrogate
        {
            [DataMember]
            public string Key { get; set; }

            [DataMember]
            public string Type { get; set; }

            [DataMember]
            public string Binding { get; set; }

            [DataMember]
            public bool HasCulture { get; set; }

            [DataMember]
            public string Digest { get; set; }

            [DataMember]
            public int Level { get; set; }

            [DataMember]
            public string ValueRealm { get; set; }
        }

        /// <summary>
        /// Carries MetaServiceResult's Code as the enum member name instead of its number.
        /// </summary>
        [DataContract]
        private class MetaServiceResultSurrogate
        {
            [DataMember]
            public string Code { get; set; }
        }

        [DataContract]
        private class StateListItemSurrogate<T>
        {
            [DataMember]
            public T Item;

            [DataMember]
            public string State;

            [DataMember]
            public string Result;

            [DataMember]
            public string ResultMessage;
        }

        [DataContract]
        private class StateListItemOfConfigurationValueSurrogate
        {
            [DataMember]
            public ConfigurationValue Item { get; set; }

            [DataMember]
            public string State { get; set; }

            [DataMember]
            public string Result { get; set; }

            [DataMember]
            public string ResultMessage { get; set; }
        }

        /// <summary>
        /// Wire shape of the V1 ConfigurationValue: every enum or flags value and the DateTime are
        /// strings, filled by GetObjectToSerialize and read back by GetDeserializedObject.
        /// </summary>
        [Serializable]
        [DataContract]
        public class ConfigurationValueSurrogate
        {
            [DataMember]
            public string[] ValueSelectionList { get; set; }

            [DataMember]
            public string ToolTipText { get; set; }

            [DataMember]
            public string DisplayName { get; set; }

            [DataMember]
            public string Description { get; set; }

            [DataMember]
            public bool IsSystemValue { get; set; }

            [DataMember]
            public string State { get; set; }

            [DataMember]
            public string Culture { get; set; }

            [DataMember]
            public string Key { get; set; }

            [DataMember]
            public string Type { get; set; }

            [DataMember]
            public string Value { get; set; }

            [DataMember]
            public string DateTime { get; set; }

            [DataMember]
            public string User { get; set; }

            [DataMember]
            public bool HasCulture { get; set; }

            [DataMember]
            public string MetaKeyField { get; set; }

            [DataMember]
            public string ItemId { get; set; }

            [DataMember]
            public string Binding { get; set; }

            [DataMember]
            public string ImportCriteria { get; set; }

            [DataMember]
            public string ValueRealm { get; set; }

            [DataMember]
            public string ValidateInfo { get; set; }
        }

        /// <summary>
        /// Wire shape of ConfigurationValueTiny, with State and Type as enum-name strings.
        /// </summary>
        [DataContract]
        internal class ConfigurationValueTinySurrogate
        {
            [DataMember]
            public string Key { get; set; }

            [DataMember]
            public string Value { get; set; }

            [DataMember]
            public string Type { get; set; }

            [DataMember]
            public string State { get; set; }
        }

        /// <summary>
        /// The schema export hooks are not supported and throw if the serializer calls them during
        /// schema export.
        /// </summary>
        public object GetCustomDataToExport(System.Reflection.MemberInfo memberInfo, Type dataContractType)
        {
            throw new NotImplementedException();
        }

        public object GetCustomDataToExport(Type clrType, Type dataContractType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps each contract type to the type whose data contract the serializer should read or
        /// write in its place. Any type not listed is returned unchanged and handled normally.
        /// DateTime maps to string, so dates cross the wire as text.
        /// </summary>
        public Type GetDataContractType(Type type)
        {
            if (type == typeof(ConfigurationValueTiny))
            {
                return typeof(ConfigurationValueTinySurrogate);
            }
            if (type == typeof(Contracts.MetaService.V1.ConfigurationValue))
            {
                return typeof(ConfigurationValueSurrogate);
            }
            if (type == typeof(StateListItemOfConfigurationValue))
            {
                return typeof(StateListItemOfConfigurationValueSurrogate);
            }
            // For a closed StateListItem<X> the surrogate keeps the same type argument; for
            // example, StateListItem<MetaKey> becomes StateListItemSurrogate<MetaKey>.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(StateListItem<>))
            {
                return typeof(StateListItemSurrogate<>).MakeGenericType(type.GenericTypeArguments[0]);
            }
            if (type == typeof(DateTime))
            {
                return typeof(string);
            }
            if (type == typeof(MetaServiceResult))
            {
                return typeof(MetaServiceResultSurrogate);
            }
            if (type == typeof(MetaKey))
            {
                return typeof(MetaKeySurrogate);
            }
            return type;
        }

        /// <summary>
        /// Runs after the serializer has read a surrogate. Each branch tests obj's runtime type and
        /// rebuilds the matching contract object, and anything unmatched is returned unchanged.
        /// Enum strings are turned back through EnumUtils or Enum.Parse, so the names must match
        /// the target enum.
        /// </summary>
        public object GetDeserializedObject(object obj, Type targetType)
        {
            ConfigurationValueSurrogate configurationValueSurrogate = obj as ConfigurationValueSurrogate;
            if (configurationValueSurrogate != null)
            {
                // A null or empty DateTime string gives DateTime.MinValue. Otherwise
                // DateTime.Parse accepts any format the invariant culture allows, not only the "o"
                // form that GetObjectToSerialize writes.
                return new Contracts.MetaService.V1.ConfigurationValue
                {
                    Key = configurationValueSurrogate.Key,
                    Binding = EnumUtils.StringToFlagsEnumInt<MetaBindingType>(configurationValueSurrogate.Binding),
                    Culture = configurationValueSurrogate.Culture,
                    DateTime = (string.IsNullOrEmpty(configurationValueSurrogate.DateTime) ? DateTime.MinValue : DateTime.Parse(configurationValueSurrogate.DateTime, CultureInfo.InvariantCulture)),
                    Description = configurationValueSurrogate.Description,
                    DisplayName = configurationValueSurrogate.DisplayName,
                    HasCulture = configurationValueSurrogate.HasCulture,
                    ImportCriteria = EnumUtils.StringToEnum<Contracts.MetaService.V1.ImportCriteria>(configurationValueSurrogate.ImportCriteria),
                    IsSystemValue = configurationValueSurrogate.IsSystemValue,
                    ItemId = configurationValueSurrogate.ItemId,
                    MetaKeyField = configurationValueSurrogate.MetaKeyField,
                    ToolTipText = configurationValueSurrogate.ToolTipText,
                    User = configurationValueSurrogate.User,
                    ValidateInfo = configurationValueSurrogate.ValidateInfo,
                    ValueRealm = EnumUtils.StringToFlagsEnumInt<ValueRealm>(configurationValueSurrogate.ValueRealm),
                    ValueSelectionList = configurationValueSurrogate.ValueSelectionList,
                    State = EnumUtils.StringToEnum<Contracts.MetaService.V1.State>(configurationValueSurrogate.State),
                    Type = EnumUtils.StringToEnum<Contracts.MetaService.V1.ConfigurationValueType>(configurationValueSurrogate.Type),
                    Value = configurationValueSurrogate.Value
                };
            }
            StateListItemOfConfigurationValueSurrogate stateListItemOfConfigurationValueSurrogate = obj as StateListItemOfConfigurationValueSurrogate;
            if (stateListItemOfConfigurationValueSurrogate != null)
            {
                // Enum.Parse throws on a null or unknown name, so Result and State must be present
                // and spelled exactly like an ItemResult or ItemState member, with matching case.
                return new StateListItemOfConfigurationValue
                {
                    Item = stateListItemOfConfigurationValueSurrogate.Item,
                    Result = (ItemResult)Enum.Parse(typeof(ItemResult), stateListItemOfConfigurationValueSurrogate.Result),
                    ResultMessage = stateListItemOfConfigurationValueSurrogate.ResultMessage,
                    State = (ItemState)Enum.Parse(typeof(ItemState), stateListItemOfConfigurationValueSurrogate.State)
                };
            }
            ConfigurationValueTinySurrogate configurationValueTinySurrogate = obj as ConfigurationValueTinySurrogate;

            if (configurationValueTinySurrogate != null)
            {
                return new ConfigurationValueTiny
                {
                    Key = configurationValueTinySurrogate.Key,
                    State = EnumUtils.StringToEnum<Contracts.MetaService.V1.State>(configurationValueTinySurrogate.State),
                    Type = EnumUtils.StringToEnum<Contracts.MetaService.V1.ConfigurationValueType>(configurationValueTinySurrogate.Type),
                    Value = configurationValueTinySurrogate.Value
                };
            }
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(StateListItemSurrogate<>))
            {
                Type surrogateType = obj.GetType();
                // The item type comes from targetType, the StateListItem<X> the serializer
                // expects, rather than from the surrogate. Activator.CreateInstance needs that
                // type to have a public parameterless constructor, and GetField(string) finds only
                // public fields named Item, Result, ResultMessage and State.
                Type underlyingType = targetType.GetGenericArguments()[0];
                Type stateListItemType = typeof(StateListItem<>).MakeGenericType(underlyingType);
                object stateListItem = Activator.CreateInstance(stateListItemType);
                stateListItemType.GetField("Item").SetValue(stateListItem, surrogateType.GetField("Item").GetValue(obj));
                stateListItemType.GetField("Result").SetValue(stateListItem, Enum.Parse(typeof(ItemResult), (string)surrogateType.GetField("Result").GetValue(obj)));
                stateListItemType.GetField("ResultMessage").SetValue(stateListItem, surrogateType.GetField("ResultMessage").GetValue(obj));
                stateListItemType.GetField("State").SetValue(stateListItem, Enum.Parse(typeof(ItemState), (string)surrogateType.GetField("State").GetValue(obj)));
                return stateListItem;
            }
            // A bare DateTime arrives as a string and must be exact round-trip "o" text, because
            // ParseExact throws on anything else. A non-string obj skips the parse, goes through
            // the remaining checks and is returned unchanged.
            if (targetType == typeof(DateTime))
            {
                string text = obj as string;
                if (text != null)
                {
                    return DateTime.ParseExact(text, "o", CultureInfo.InvariantCulture);
                }
            }
            MetaServiceResultSurrogate metaServiceResultSurrogate = obj as MetaServiceResultSurrogate;
            if (metaServiceResultSurrogate != null)
            {
                return new MetaServiceResult
                {
                    Code = EnumUtils.StringToEnum<MetaServiceResultCode>(metaServiceResultSurrogate.Code)
                };
            }
            // MetaKey uses the V3 enums and the non-Int flags helpers, whereas the V1
            // ConfigurationValue stores Binding and ValueRealm as int.
            MetaKeySurrogate metaKeySurrogate = obj as MetaKeySurrogate;
            if (metaKeySurrogate != null)
            {
                return new MetaKey
                {
                    Key = metaKeySurrogate.Key,
                    Type = EnumUtils.StringToEnum<Contracts.MetaService.V3.ConfigurationValueType>(metaKeySurrogate.Type),
                    Binding = EnumUtils.StringToFlagsEnum<Contracts.MetaService.V3.MetaBindingType>(metaKeySurrogate.Binding),
                    HasCulture = metaKeySurrogate.HasCulture,
                    Digest = metaKeySurrogate.Digest,
                    Level = metaKeySurrogate.Level,
                    ValueRealm = EnumUtils.StringToFlagsEnum<Contracts.MetaService.V3.ValueRealm>(metaKeySurrogate.ValueRealm)
                };
            }
            return obj;
        }

        /// <summary>
        /// Registers no custom data types.
        /// </summary>
        public void GetKnownCustomDataTypes(Collection<Type> customDataTypes)
        {
        }

        /// <summary>
        /// Runs before writing and mirrors GetDeserializedObject. Every branch except the generic
        /// StateListItem and DateTime branches also requires targetType to be the matching
        /// surrogate, so an object the serializer is writing under its own contract is passed
        /// through unchanged.
        /// </summary>
        public object GetObjectToSerialize(object obj, Type targetType)
        {
            StateListItemOfConfigurationValue stateListItemOfConfigurationValue = obj as StateListItemOfConfigurationValue;
            if (stateListItemOfConfigurationValue != null && targetType == typeof(StateListItemOfConfigurationValueSurrogate))
            {
                return new StateListItemOfConfigurationValueSurrogate
                {
                    Item = stateListItemOfConfigurationValue.Item,
                    Result = Enum.GetName(typeof(ItemResult), stateListItemOfConfigurationValue.Result),
                    ResultMessage = stateListItemOfConfigurationValue.ResultMessage,
                    State = Enum.GetName(typeof(ItemState), stateListItemOfConfigurationValue.State)
                };
            }
            Contracts.MetaService.V1.ConfigurationValue metaServiceConfigurationValue = obj as Contracts.MetaService.V1.ConfigurationValue;
            if (metaServiceConfigurationValue != null && targetType == typeof(ConfigurationValueSurrogate))
            {
                // A zero Binding and a zero ValueRealm are not passed to the flags helpers; they
                // are written as the literal names "Unknown" and "System,Domain" instead. DateTime
                // is written in the round-trip "o" format under the invariant culture.
                return new ConfigurationValueSurrogate
                {
                    Key = metaServiceConfigurationValue.Key,
                    Binding = ((metaServiceConfigurationValue.Binding == 0) ? "Unknown" : EnumUtils.FlagsEnumIntToString<MetaBindingType>(metaServiceConfigurationValue.Binding)),
                    Culture = metaServiceConfigurationValue.Culture,
                    DateTime = metaServiceConfigurationValue.DateTime.ToString("o", CultureInfo.InvariantCulture),
                    Description = metaServiceConfigurationValue.Description,
                    DisplayName = metaServiceConfigurationValue.DisplayName,
                    HasCulture = metaServiceConfigurationValue.HasCulture,
                    ImportCriteria = EnumUtils.EnumToString(metaServiceConfigurationValue.ImportCriteria),
                    IsSystemValue = metaServiceConfigurationValue.IsSystemValue,
                    ItemId = metaServiceConfigurationValue.ItemId,
                    MetaKeyField = metaServiceConfigurationValue.MetaKeyField,
                    ToolTipText = metaServiceConfigurationValue.ToolTipText,
                    User = metaServiceConfigurationValue.User,
                    ValidateInfo = metaServiceConfigurationValue.ValidateInfo,
                    ValueRealm = ((metaServiceConfigurationValue.ValueRealm == 0) ? "System,Domain" : EnumUtils.FlagsEnumIntToString<ValueRealm>(metaServiceConfigurationValue.ValueRealm)),
                    ValueSelectionList = metaServiceConfigurationValue.ValueSelectionList,
                    State = EnumUtils.EnumToString(metaServiceConfigurationValue.State),
                    Type = EnumUtils.EnumToString(metaServiceConfigurationValue.Type),
                    Value = metaServiceConfigurationValue.Value
                };
            }
            // Reflective copy that mirrors the generic branch of GetDeserializedObject. It
            // converts any StateListItem<X> whatever targetType is, and Enum.GetName returns the
            // member name, or null for a value with no defined name.
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(StateListItem<>))
            {
                Type stateListItemType = obj.GetType();
                Type genericArgument = obj.GetType().GetGenericArguments()[0];
                Type surrogateType = typeof(StateListItemSurrogate<>).MakeGenericType(genericArgument);
                object surrogate = Activator.CreateInstance(surrogateType);
                surrogateType.GetField("Item").SetValue(surrogate, stateListItemType.GetField("Item").GetValue(obj));
                surrogateType.GetField("Result").SetValue(surrogate, Enum.GetName(typeof(ItemResult), stateListItemType.GetField("Result").GetValue(obj)));
                surrogateType.GetField("ResultMessage").SetValue(surrogate, stateListItemType.GetField("ResultMessage").GetValue(obj));
                surrogateType.GetField("State").SetValue(surrogate, Enum.GetName(typeof(ItemState), stateListItemType.GetField("State").GetValue(obj)));
                return surrogate;
            }
            // A bare DateTime becomes "o" text, the only form GetDeserializedObject's ParseExact
            // branch accepts. For example, a UTC value is written with seven fractional digits and
            // a trailing "Z".
            if (obj is DateTime)
            {
                DateTime dateTime = (DateTime)obj;
                return dateTime.ToString("o", CultureInfo.InvariantCulture);
            }
            MetaServiceResult metaServiceResult = obj as MetaServiceResult;
            if (metaServiceResult != null && targetType == typeof(MetaServiceResultSurrogate))
            {
                return new MetaServiceResultSurrogate
                {
                    Code = Enum.GetName(typeof(MetaServiceResultCode), metaServiceResult.Code)
                };
            }
            MetaKey metaKey = obj as MetaKey;
            // Type is written with Enum.GetName, while the flags fields go through
            // EnumUtils.FlagsEnumToString to match StringToFlagsEnum on the way back.
            if (metaKey != null && targetType == typeof(MetaKeySurrogate))
            {
                return new MetaKeySurrogate
                {
                    Key = metaKey.Key,
                    Type = Enum.GetName(typeof(Contracts.MetaService.V3.ConfigurationValueType), metaKey.Type),
                    Binding = EnumUtils.FlagsEnumToString(metaKey.Binding),
                    HasCulture = metaKey.HasCulture,
                    Digest = metaKey.Digest,
                    Level = metaKey.Level,
                    ValueRealm = EnumUtils.FlagsEnumToString(metaKey.ValueRealm)
                };
            }
            return obj;
        }

        /// <summary>
        /// The schema import hooks throw if called; only runtime conversion is implemented.
        /// </summary>
        public Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
        {
            throw new NotImplementedException();
        }

        public CodeTypeDeclaration ProcessImportedType(CodeTypeDeclaration typeDeclaration, CodeCompileUnit compileUnit)
        {
            throw new NotImplementedException();
        }
    }
}
