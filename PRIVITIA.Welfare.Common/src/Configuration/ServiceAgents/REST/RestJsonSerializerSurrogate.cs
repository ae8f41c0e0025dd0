/*
 * Converts several configuration-service contract types to and from JSON-friendly surrogate
 * classes by implementing the data contract surrogate hooks. GetDataContractType first tells the
 * serializer which surrogate type stands in for each contract type. On write, GetObjectToSerialize
 * copies the contract object into that surrogate, turning enum values into their names and the
 * timestamp into a UTC string. On read, GetDeserializedObject parses those strings back into a new
 * contract object. Any type added to one of these three methods must be added to the other two, or
 * it will be written and read in different shapes.
 */
using System;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents.REST
{
    /// <summary>
    /// Has no fields of its own, so every method works only from its arguments.
    /// </summary>
    internal class RestJsonSerializerSurrogate : IDataContractSurrogate
    {
        /// <summary>
        /// Mirrors ConfigurationValue member for member, except that Binding, ImportCriteria,
        /// ValueRealm, State and Type are carried as enum names and DateTime as text, so the JSON
        /// shows names instead of numbers.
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

            /// <summary>
            /// Written as UTC with whole seconds by GetObjectToSerialize, so a time of 10:15:30.750
            /// comes back as 10:15:30 and the fraction is lost on a round trip.
            /// </summary>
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

            /// <summary>
            /// Empty when the contract's Binding is 0, and read back as 0 when empty; ValueRealm
            /// below follows the same rule.
            /// </summary>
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
        /// Covers the V3 ConfigurationValueTiny with only four members, State and Type again as
        /// enum names.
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

        // Surrogate for StateListItem<ConfigurationValue>
        [DataContract]
        private class StateListItemOfConfigurationValueSurrogate
        {
            /// <summary>
            /// Keeps the contract type, so the serializer asks the surrogate again for this member
            /// and writes it through ConfigurationValueSurrogate.
            /// </summary>
            [DataMember]
            public ConfigurationValue Item { get; set; }

            [DataMember]
            public string State { get; set; }

            [DataMember]
            public string Result { get; set; }

            [DataMember]
            public string ResultMessage { get; set; }
        }

        //Generic surrogate for StateListItem<T>
        [DataContract]
        private class StateListItemSurrogate<T>
        {
            /// <summary>
            /// These must stay public fields under exactly these names, because the generic
            /// branches look them up with GetField; as properties or under other names GetField
            /// returns null and the copy fails.
            /// </summary>
            [DataMember]
            public T Item;

            [DataMember]
            public string State;

            [DataMember]
            public string Result;

            [DataMember]
            public string ResultMessage;
        }

        /// <summary>
        /// Holds the result code as its enum name instead of its number.
        /// </summary>
        [DataContract]
        private class MetaServiceResultSurrogate
        {
            [DataMember]
            public string Code { get; set; }
        }

        /// <summary>
        /// Binding and ValueRealm are flags enums written as comma-joined member names by
        /// flagsEnumToString.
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
        /// No custom data is exported for any member or type.
        /// </summary>
        public object GetCustomDataToExport(MemberInfo memberInfo, Type dataContractType)
        {
            return null;
        }

        public object GetCustomDataToExport(Type clrType, Type dataContractType)
        {
            return null;
        }

        /// <summary>
        /// Exact type checks come first; the generic check then catches any closed
        /// StateListItem&lt;T&gt;. A type with no match is returned unchanged, so the serializer
        /// handles it normally.
        /// </summary>
        public Type GetDataContractType(Type type)
        {
            if (type == typeof(Contracts.MetaService.V3.ConfigurationValueTiny))
                return typeof(ConfigurationValueTinySurrogate);

            if (type == typeof(Contracts.MetaService.V1.ConfigurationValue))
                return typeof(ConfigurationValueSurrogate);

            if (type == typeof(StateListItemOfConfigurationValue))
                return typeof(StateListItemOfConfigurationValueSurrogate);

            // For example StateListItem<MetaKey> maps to StateListItemSurrogate<MetaKey>, so the
            // Item member keeps its own type and is surrogated again on its own.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(StateListItem<>))
                return typeof(StateListItemSurrogate<>).MakeGenericType(type.GenericTypeArguments[0]);

            if (type == typeof(Contracts.MetaService.V3.MetaServiceResult))
                return typeof(MetaServiceResultSurrogate);

            if (type == typeof(Contracts.MetaService.V3.MetaKey))
                return typeof(MetaKeySurrogate);

            return type;
        }

        /// <summary>
        /// Chooses a branch by the runtime type of the object the serializer built. Enum.Parse
        /// throws on a null or unknown name and DateTime.Parse throws on null, so a missing State,
        /// Type, ImportCriteria or DateTime in the JSON fails the whole read.
        /// </summary>
        public object GetDeserializedObject(object obj, Type targetType)
        {
            if (obj is ConfigurationValueSurrogate)
            {
                var surrogate = (ConfigurationValueSurrogate)obj;
                // Binding and ValueRealm are int on the contract; an empty string becomes 0,
                // matching how the writer turns 0 into an empty string.
                return new Contracts.MetaService.V1.ConfigurationValue
                {
                    Key = surrogate.Key,
                    Binding = (String.IsNullOrEmpty(surrogate.Binding) ? default(int) : (int)Enum.Parse(typeof(Contracts.MetaService.V1.MetaBindingType), surrogate.Binding)),
                    Culture = surrogate.Culture,
                    DateTime = DateTime.Parse(surrogate.DateTime),
                    Description = surrogate.Description,
                    DisplayName = surrogate.DisplayName,
                    HasCulture = surrogate.HasCulture,
                    ImportCriteria = (Contracts.MetaService.V1.ImportCriteria)Enum.Parse(typeof(Contracts.MetaService.V1.ImportCriteria), surrogate.ImportCriteria),
                    IsSystemValue = surrogate.IsSystemValue,
                    ItemId = surrogate.ItemId,
                    MetaKeyField = surrogate.MetaKeyField,
                    ToolTipText = surrogate.ToolTipText,
                    User = surrogate.User,
                    ValidateInfo = surrogate.ValidateInfo,
                    ValueRealm = (String.IsNullOrEmpty(surrogate.ValueRealm) ? default(int) : (int)Enum.Parse(typeof(Contracts.MetaService.V1.ValueRealm), surrogate.ValueRealm)),
                    ValueSelectionList = surrogate.ValueSelectionList,
                    State = (Contracts.MetaService.V1.State)Enum.Parse(typeof(Contracts.MetaService.V1.State), surrogate.State),
                    Type = (Contracts.MetaService.V1.ConfigurationValueType)Enum.Parse(typeof(Contracts.MetaService.V1.ConfigurationValueType), surrogate.Type),
                    Value = surrogate.Value
                };
            }

            // Item is already a ConfigurationValue here, because the serializer converted it
            // through its own surrogate first.
            if (obj is StateListItemOfConfigurationValueSurrogate)
            {
                var surrogate = (StateListItemOfConfigurationValueSurrogate)obj;
                return new StateListItemOfConfigurationValue
                {
                    Item = surrogate.Item,
                    Result = (ItemResult)Enum.Parse(typeof(ItemResult), surrogate.Result),
                    ResultMessage = surrogate.ResultMessage,
                    State = (ItemState)Enum.Parse(typeof(ItemState), surrogate.State),
                };
            }

            // Both enums are taken from the V1 contract namespace even though the result is the V3
            // type.
            if (obj is ConfigurationValueTinySurrogate)
            {
                var surrogate = (ConfigurationValueTinySurrogate)obj;
                return new Contracts.MetaService.V3.ConfigurationValueTiny
                {
                    Key = surrogate.Key,
                    State = (Contracts.MetaService.V1.State)Enum.Parse(typeof(Contracts.MetaService.V1.State), surrogate.State),
                    Type = (Contracts.MetaService.V1.ConfigurationValueType)Enum.Parse(typeof(Contracts.MetaService.V1.ConfigurationValueType), surrogate.Type),
                    Value = surrogate.Value,
                };
            }

            // The generic argument is taken from targetType, not from the surrogate; they agree
            // because GetDataContractType built the surrogate from that same argument.
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(StateListItemSurrogate<>))
            {
                var surrogateType = obj.GetType();
                var underlyingType = targetType.GetGenericArguments()[0];
                var stateListItemType = typeof(StateListItem<>).MakeGenericType(underlyingType);
                var stateListItem = Activator.CreateInstance(stateListItemType);
                stateListItemType.GetField("Item").SetValue(stateListItem, surrogateType.GetField("Item").GetValue(obj));
                // Enum.Parse returns a boxed enum, which SetValue can store directly into the
                // enum-typed field.
                stateListItemType.GetField("Result").SetValue(stateListItem, Enum.Parse(typeof(ItemResult), (string)surrogateType.GetField("Result").GetValue(obj)));
                stateListItemType.GetField("ResultMessage").SetValue(stateListItem, surrogateType.GetField("ResultMessage").GetValue(obj));
                stateListItemType.GetField("State").SetValue(stateListItem, Enum.Parse(typeof(ItemState), (string)surrogateType.GetField("State").GetValue(obj)));
                return stateListItem;
            }

            // Reverses the name-based Code written by GetObjectToSerialize.
            if (obj is MetaServiceResultSurrogate)
            {
                var surrogate = (MetaServiceResultSurrogate)obj;
                return new Contracts.MetaService.V3.MetaServiceResult
                {
                    Code = (Contracts.MetaService.V3.MetaServiceResultCode)Enum.Parse(typeof(Contracts.MetaService.V3.MetaServiceResultCode), surrogate.Code)
                };
            }

            // Binding and ValueRealm go through stringToFlagsEnum, so an empty string here fails
            // to parse.
            if (obj is MetaKeySurrogate)
            {
                var surrogate = (MetaKeySurrogate)obj;
                return new Contracts.MetaService.V3.MetaKey
                {
                    Key = surrogate.Key,
                    Type = (Contracts.MetaService.V3.ConfigurationValueType)Enum.Parse(typeof(Contracts.MetaService.V3.ConfigurationValueType), surrogate.Type),
                    Binding = stringToFlagsEnum<Contracts.MetaService.V3.MetaBindingType>(surrogate.Binding),
                    HasCulture = surrogate.HasCulture,
                    Digest = surrogate.Digest,
                    Level = surrogate.Level,
                    ValueRealm = stringToFlagsEnum<Contracts.MetaService.V3.ValueRealm>(surrogate.ValueRealm)
                };
            }

            // Objects that are not surrogates are passed back as they are.
            return obj;
        }

        /// <summary>
        /// No extra known types are registered.
        /// </summary>
        public void GetKnownCustomDataTypes(Collection<Type> customDataTypes)
        {
        }

        /// <summary>
        /// Each branch besides the generic one also checks targetType, so the object is swapped
        /// only when the serializer asked for the matching surrogate; otherwise it is returned
        /// unchanged.
        /// </summary>
        public object GetObjectToSerialize(object obj, Type targetType)
        {
            if (obj is StateListItemOfConfigurationValue && targetType == typeof(StateListItemOfConfigurationValueSurrogate))
            {
                var orig = (StateListItemOfConfigurationValue)obj;
                return new StateListItemOfConfigurationValueSurrogate
                {
                    Item = orig.Item,
                    Result = Enum.GetName(typeof(ItemResult), orig.Result),
                    ResultMessage = orig.ResultMessage,
                    State = Enum.GetName(typeof(ItemState), orig.State),
                };
            }

            // Only this branch's DateTime and enum conversions are undone by the
            // ConfigurationValueSurrogate branch of GetDeserializedObject.
            if (obj is Contracts.MetaService.V1.ConfigurationValue && targetType == typeof(ConfigurationValueSurrogate))
            {
                var orig = (Contracts.MetaService.V1.ConfigurationValue)obj;
                // ToUniversalTime happens before formatting, so the literal Z in the format is
                // true for the written value.
                return new ConfigurationValueSurrogate
                {
                    Key = orig.Key,
                    Binding = (orig.Binding == default(int) ? "" : Enum.GetName(typeof(Contracts.MetaService.V1.MetaBindingType), orig.Binding)),
                    Culture = orig.Culture,
                    DateTime = orig.DateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"),
                    Description = orig.Description,
                    DisplayName = orig.DisplayName,
                    HasCulture = orig.HasCulture,
                    ImportCriteria = Enum.GetName(typeof(Contracts.MetaService.V1.ImportCriteria), orig.ImportCriteria),
                    IsSystemValue = orig.IsSystemValue,
                    ItemId = orig.ItemId,
                    MetaKeyField = orig.MetaKeyField,
                    ToolTipText = orig.ToolTipText,
                    User = orig.User,
                    ValidateInfo = orig.ValidateInfo,
                    ValueRealm = (orig.ValueRealm == default(int) ? "" : Enum.GetName(typeof(Contracts.MetaService.V1.ValueRealm), orig.ValueRealm)),
                    ValueSelectionList = orig.ValueSelectionList,
                    State = Enum.GetName(typeof(Contracts.MetaService.V1.State), orig.State),
                    Type = Enum.GetName(typeof(Contracts.MetaService.V1.ConfigurationValueType), orig.Type),
                    Value = orig.Value
                };
            }

            // Not gated on targetType, so any closed StateListItem<T> is replaced by
            // StateListItemSurrogate<T> with the same T.
            if (obj.GetType().IsGenericType && obj.GetType().GetGenericTypeDefinition() == typeof(StateListItem<>))
            {
                var stateListItemType = obj.GetType();
                var underlyingType = obj.GetType().GetGenericArguments()[0];
                var surrogateType = typeof(StateListItemSurrogate<>).MakeGenericType(underlyingType);
                var surrogate = Activator.CreateInstance(surrogateType);
                surrogateType.GetField("Item").SetValue(surrogate, stateListItemType.GetField("Item").GetValue(obj));
                // Enum.GetName accepts the boxed field value directly and returns its member name.
                surrogateType.GetField("Result").SetValue(surrogate, Enum.GetName(typeof(ItemResult), stateListItemType.GetField("Result").GetValue(obj)));
                surrogateType.GetField("ResultMessage").SetValue(surrogate, stateListItemType.GetField("ResultMessage").GetValue(obj));
                surrogateType.GetField("State").SetValue(surrogate, Enum.GetName(typeof(ItemState), stateListItemType.GetField("State").GetValue(obj)));
                return surrogate;
            }

            // Writes the result code as its name, for example a code member named Ok becomes "Ok".
            if (obj is Contracts.MetaService.V3.MetaServiceResult && targetType == typeof(MetaServiceResultSurrogate))
            {
                var orig = (Contracts.MetaService.V3.MetaServiceResult)obj;
                return new MetaServiceResultSurrogate
                {
                    Code = Enum.GetName(typeof(Contracts.MetaService.V3.MetaServiceResultCode), orig.Code)
                };
            }

            // Type is written as one name, while the two flags members are expanded to every
            // matching name.
            if (obj is Contracts.MetaService.V3.MetaKey && targetType == typeof(MetaKeySurrogate))
            {
                var orig = (Contracts.MetaService.V3.MetaKey)obj;
                return new MetaKeySurrogate
                {
                    Key = orig.Key,
                    Type = Enum.GetName(typeof(Contracts.MetaService.V3.ConfigurationValueType), orig.Type),
                    Binding = flagsEnumToString(orig.Binding),
                    HasCulture = orig.HasCulture,
                    Digest = orig.Digest,
                    Level = orig.Level,
                    ValueRealm = flagsEnumToString(orig.ValueRealm)
                };
            }

            return obj;
        }

        /// <summary>
        /// No imported type is mapped to an existing CLR type.
        /// </summary>
        public Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
        {
            return null;
        }

        /// <summary>
        /// Imported type declarations pass through unchanged.
        /// </summary>
        public CodeTypeDeclaration ProcessImportedType(CodeTypeDeclaration typeDeclaration, CodeCompileUnit compileUnit)
        {
            return typeDeclaration;
        }

        /// <summary>
        /// Enum.GetValues lists members in order of their value, and HasFlag keeps each one whose
        /// bits are all set. For members A=1, B=2 and C=4, the value 5 becomes "A,C". A member with
        /// value 0 always passes HasFlag and is always included.
        /// </summary>
        private string flagsEnumToString<T>(T type) where T : Enum
        {
            var vals = Enum.GetValues(typeof(T)).Cast<T>().Where(x => type.HasFlag(x)).Select(x => Enum.GetName(typeof(T), x));
            return string.Join(",", vals);
        }

        /// <summary>
        /// Parses each comma-separated name and ORs their values as int. For example "A,C" gives 1
        /// | 4 = 5. Split always returns at least one element, so Aggregate always has something to
        /// start from.
        /// </summary>
        private T stringToFlagsEnum<T>(string value) where T : Enum
        {
            return value.Split(',').Select(x => (T)Enum.Parse(typeof(T), x)).Aggregate((x, y) => (T)Enum.ToObject(typeof(T), Convert.ToInt32(x) | Convert.ToInt32(y)));
        }
    }
}
