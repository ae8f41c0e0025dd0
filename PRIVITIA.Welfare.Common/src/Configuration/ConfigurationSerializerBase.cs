/*
 * Maps the public properties of an object to configuration keys and back by reflection. Each
 * property's key is rootKey, a dot and its name, and attributes may replace the name or mark the
 * property as a list (GetMetaInformation). Reading takes items from a ConfigurationReader and sets
 * writable properties by item type. Writing appends entries to a StateList change set with culture
 * "*-*". Nested objects and list items are handled by a fresh ConfigurationSerializer for their
 * type, so a tree of objects maps onto a tree of keys.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;


namespace PRIVITIA.Welfare.Common.Configuration
{
    public class ConfigurationSerializerBase
    {
        /// <summary>
        /// Key segment and, for list properties, the element type, both read from a property's
        /// attributes.
        /// </summary>
        private class MetaInformation
        {
            public string Name
            {
                get;
                set;
            }

            public Type ListItemType
            {
                get;
                set;
            }
        }

        private ConfigurationDomain _domain;
        private Type _type;

        public ConfigurationSerializerBase(Type type, IConfigurationDomain domain)
        {
            _type = type;
            // Cast with as: an IConfigurationDomain that is not a ConfigurationDomain leaves
            // Domain null.
            _domain = domain as ConfigurationDomain;
        }


        private object CreateInstance()
        {
            // Looks the type up by full name in its own assembly and runs its public parameterless
            // constructor; a name the assembly lacks yields null.
            return _type.Assembly.CreateInstance(_type.FullName);
        }

        public Type Type
        {
            get
            {
                return _type;
            }
        }

        public ConfigurationDomain Domain
        {
            get
            {
                return _domain;
            }
        }

        /// <summary>
        /// Builds a new instance and fills each writable property whose key exists in reader;
        /// properties without a key keep their constructor values. E.g. rootKey "App.Mail" and
        /// property Host read item "App.Mail.Host".
        /// </summary>
        public object Deserialize(string rootKey, ConfigurationReader reader)
        {
            object t = CreateInstance();

            PropertyInfo[] propertyInfoArray = Type.GetProperties();

            foreach (PropertyInfo propertyInfo in propertyInfoArray)
            {
                if (!propertyInfo.CanWrite)
                    continue;

                ConfigurationItem item;
                MetaInformation metaInformation = GetMetaInformation(propertyInfo);

                if (!reader.TryGetItem(rootKey + '.' + metaInformation.Name, out item))
                    continue;

                // List and Node items are told apart by the property's current value. An IList
                // created by the constructor is filled in place; anything else, null included, is
                // replaced by a nested object.
                if (item.Type == ConfigurationValueType.List || item.Type == ConfigurationValueType.Node)
                {                    
                    if (propertyInfo.GetValue(t, null) is IList)
                        SetListValue(reader, t, propertyInfo, item, metaInformation);
                    else
                        SetNodeValue(t, propertyInfo, item);
                }
                else
                {
                    SetSimpleValue(t, propertyInfo, item);
                }

            }
            return t;
        }



        /// <summary>
        /// Uses the runtime type of t rather than Type, so a derived object writes its extra
        /// properties too.
        /// </summary>
        protected void SerializeRaw(StateList<ServiceAgents.ConfigurationValue> changeSet, string rootKey, object t)
        {
            PropertyInfo[] propertyInfoArray = t.GetType().GetProperties();

            foreach (PropertyInfo propertyInfo in propertyInfoArray)
            {
                if (!propertyInfo.CanRead)
                    continue;
                
                MetaInformation metaInformation = GetMetaInformation(propertyInfo);

                string key = rootKey + '.' + metaInformation.Name;

                // Only properties with a list item type (XmlArrayItem or MetaList) are written as
                // lists; any other property goes through SerializeValue as one string.
                if (metaInformation.ListItemType != null)
                {
                    IEnumerable collection = propertyInfo.GetValue(t, null) as IEnumerable;
                    SerializeRawList(changeSet, key, collection, metaInformation.ListItemType);
                }
                else
                {
                    SerializeValue(changeSet, key, t, propertyInfo);
                }                
            }
        }

        /// <summary>
        /// Recursively serializes a List<T>
        /// </summary>
        protected void SerializeRawList(StateList<ServiceAgents.ConfigurationValue> changeSet, string key, IEnumerable collection, Type listItemType)
        {
            ConfigurationSerializer serializer = new ConfigurationSerializer(listItemType, _domain);

            // Numbering starts at 1: strings ["a","b"] under "X.Names" produce a Deleted entry for
            // "X.Names", then "X.Names.1" = "a" and "X.Names.2" = "b".
            int listIndex = 1;

            // The Deleted entry for the list key enters the change set ahead of every item entry,
            // added to RawList directly with that state.
            changeSet.RawList.AddLast(new StateListItem<ServiceAgents.ConfigurationValue> 
            { 
                State = ItemState.Deleted,
                Item = new ServiceAgents.ConfigurationValue 
                { 
                    Key = key, 
                    Culture = "*-*", 
                    Type = Contracts.MetaService.V1.ConfigurationValueType.List 
                } 
            });

            foreach (var o in collection)
            {
                // String items become values directly; other items are expanded property by
                // property under their numbered key.
                if (listItemType == typeof(string))
                    changeSet.Add(new ServiceAgents.ConfigurationValue { Key = key + '.' + listIndex.ToString(), Value = (string)o, State = Contracts.MetaService.V1.State.Hidden, Culture = "*-*" });
                else
                    serializer.SerializeRaw(changeSet, key + '.' + listIndex.ToString(), o);

                ++listIndex;
            }
        }

        void SerializeValue(StateList<ServiceAgents.ConfigurationValue> changeSet, string key, object t, PropertyInfo propertyInfo)
        {
            ServiceAgents.ConfigurationValue configurationValue = new ServiceAgents.ConfigurationValue();

            configurationValue.Key = key;
            object value = propertyInfo.GetValue(t, null);
            // Doubles use the invariant culture, so 1.5 is stored as "1.5" in any locale; other
            // values use their own ToString, and null stays null.
            if (value is double)
                value = ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
            configurationValue.Value = value != null ? value.ToString() : null;
            configurationValue.State = Contracts.MetaService.V1.State.Hidden;
            configurationValue.Culture = "*-*";            

            changeSet.Add(configurationValue);
        }
        

        /// <summary>
        /// Reads through a new ConfigurationReader on the domain on each call.
        /// </summary>
        public object Deserialize(string rootKey)
        {
            ConfigurationReader reader = new ConfigurationReader(_domain);
            return Deserialize(rootKey, reader);
        }

        public List<T> DeserializeList<T>(string rootKey)
        {
            return DeserializeList<T>(rootKey, new ConfigurationReader(_domain));
        }

        /// <summary>
        /// Deserializes each child of rootKey as this serializer's Type and casts it to T, so T
        /// must match Type.
        /// </summary>
        public List<T> DeserializeList<T>(string rootKey, ConfigurationReader reader)
        {
            List<T> list = new List<T>();

            foreach (var item in reader[rootKey])
            {
                list.Add((T)Deserialize(item.Key, reader));
            }

            return list;
        }


        private void SetNodeValue(object t, PropertyInfo propertyInfo, ConfigurationItem item)
        {
            // Reads the nested object through a new ConfigurationReader on Domain, not through the
            // caller's reader.
            ConfigurationSerializer serializer = new ConfigurationSerializer(propertyInfo.PropertyType, Domain);

            object value = serializer.Deserialize(item.Key);

            propertyInfo.SetValue(t, value, null);
        }

        /// <summary>
        /// Later checks overwrite earlier ones. The name comes from MetaAttribute, else XmlElement,
        /// else XmlArray, else the property name; the list type comes from MetaList, else
        /// XmlArrayItem. E.g. [XmlElement("A")] with [Meta(Name = "B")] gives "B".
        /// </summary>
        private MetaInformation GetMetaInformation(PropertyInfo propertyInfo)
        {
            MetaInformation metaInformation = new MetaInformation();

            metaInformation.Name = propertyInfo.Name;

            // XmlArrayAttribute support
            XmlArrayAttribute xmlAttribute;
            xmlAttribute = Attribute.GetCustomAttribute(propertyInfo, typeof(XmlArrayAttribute)) as XmlArrayAttribute;
            if (xmlAttribute != null)
                metaInformation.Name = xmlAttribute.ElementName;

            XmlArrayItemAttribute xmlArrayItemAttribute = Attribute.GetCustomAttribute(propertyInfo, typeof(XmlArrayItemAttribute)) as XmlArrayItemAttribute;
            if (xmlArrayItemAttribute != null)
                metaInformation.ListItemType = xmlArrayItemAttribute.Type;

            // XmlElementAttribute support
            var xmlElementAttribute = Attribute.GetCustomAttribute(propertyInfo, typeof(XmlElementAttribute)) as XmlElementAttribute;
            if (xmlElementAttribute != null)
                metaInformation.Name = xmlElementAttribute.ElementName;

            // MetaAttribute support
            var metaAttribute = Attribute.GetCustomAttribute(propertyInfo, typeof(MetaAttribute)) as MetaAttribute;
            if (metaAttribute != null)
                metaInformation.Name = metaAttribute.Name;

            var metaListAttribute = Attribute.GetCustomAttribute(propertyInfo, typeof(MetaListAttribute)) as MetaListAttribute;
            if (metaListAttribute != null)
                metaInformation.ListItemType = metaListAttribute.ItemType;

            return metaInformation;
        }

        private void SetListValue(ConfigurationReader reader, object t, PropertyInfo propertyInfo, ConfigurationItem parentItem, MetaInformation metaInformation)
        {            
            object propertyValue = propertyInfo.GetValue(t, null);

            // The list must already exist on the instance; entries are appended to it and nothing
            // present is removed.
            if (propertyValue == null)
            {
                throw new Exception("Failed to add list item because list collection is null: " + propertyInfo.Name + " (" + propertyInfo.PropertyType.ToString() + ")");        
            }

            IList listValue = propertyValue as IList;

            if (listValue == null)
            {
                throw new Exception("Failed to add list item because list collection is not IList: " + propertyInfo.Name + " (" + propertyInfo.PropertyType.ToString() + ")");        
            }

            // String children are added as their text; other children are deserialized as
            // ListItemType from their own keys.
            if (metaInformation.ListItemType == typeof(string))
            {
                foreach (ConfigurationItem item in parentItem.Items)
                {
                    listValue.Add(item.GetString());
                }
            }
            else
            {
                ConfigurationSerializer serializer = new ConfigurationSerializer(metaInformation.ListItemType, Domain);
                foreach (ConfigurationItem item in parentItem.Items)
                {
                    object itemValue = serializer.Deserialize(item.Key);
                    listValue.Add(itemValue);
                }
            }
        }

        /// <summary>
        /// Handles string, int, bool, Uri, double and enum properties; a property of any other type
        /// keeps its constructor value.
        /// </summary>
        private void SetSimpleValue(object t, PropertyInfo propertyInfo, ConfigurationItem item)
        {
            if (propertyInfo.PropertyType == typeof(System.String))
            {
                propertyInfo.SetValue(t, item.GetString(), null);
            }
            else if (propertyInfo.PropertyType == typeof(System.Int32))
            {
                propertyInfo.SetValue(t, item.GetInt(), null);
            }
            else if (propertyInfo.PropertyType == typeof(bool))
            {
                propertyInfo.SetValue(t, item.GetBool(), null);
            }
            else if (propertyInfo.PropertyType == typeof(System.Uri))
            {
                propertyInfo.SetValue(t, new Uri(item.GetString(), UriKind.RelativeOrAbsolute), null);
            }
            else if (propertyInfo.PropertyType == typeof(System.Double))
            {
                string sValue = item.GetString();
                // A leading dot gets a zero, e.g. ".5" becomes "0.5". Parsing uses en-GB, so the
                // dot is the decimal separator, matching how SerializeValue writes doubles.
                if (sValue.StartsWith("."))
                    sValue = "0" + sValue;
                propertyInfo.SetValue(t, System.Convert.ToDouble(sValue, new System.Globalization.CultureInfo("en-GB")), null);
            }
            else if (propertyInfo.PropertyType.IsEnum)
            {
                // Parsing is case-sensitive; text that names no member throws ArgumentException.
                propertyInfo.SetValue(t, Enum.Parse(propertyInfo.PropertyType, item.GetString(), false), null);
            }
        }
    }
}
