/*
 * Maps the public properties of T to and from a QueryStrings collection by reflection. Each
 * property's key is its name unless an XmlArray or XmlElement attribute gives an element name.
 * Serialize writes every readable, non-null property as text. Deserialize fills a new T only from
 * keys that are present, converting to string, int, bool or Uri.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;

namespace PRIVITIA.Welfare.Common.Web
{
    public class QueryStringsSerializer<T>
    {
        /// <summary>
        /// Creates the instance through T's assembly and full type name, which requires a public
        /// parameterless constructor.
        /// </summary>
        private static T CreateInstance()
        {
            var type = typeof(T);
            return (T)type.Assembly.CreateInstance(type.FullName);
        }

        public static T Deserialize(QueryStrings qs)
        {
            var type = typeof(T);
            var obj = CreateInstance();
            var properties = type.GetProperties();
            foreach (var pi in properties)
            {
                if (!pi.CanWrite)
                {
                    continue;
                }
                var itemName = GetItemName(pi);
                // A missing key leaves the property at the value the constructor gave it.
                if (qs.ContainsKey(itemName) == false)
                {
                    continue;
                }
                SetSimpleValue(obj, pi, qs[itemName]);
            }
            return obj;
        }

        public static QueryStrings Serialize(T t)
        {
            var qs = new QueryStrings();
            var type = typeof(T);
            var properties = type.GetProperties();
            foreach (var pi in properties)
            {
                if (!pi.CanRead)
                {
                    continue;
                }
                var itemName = GetItemName(pi);
                var value = pi.GetValue(t, null);
                // Null properties produce no key, so Deserialize later leaves them at their
                // defaults.
                if (value == null)
                {
                    continue;
                }
                // Values are stored with ToString; a bool becomes "True" or "False", which
                // Convert.ToBoolean reads back.
                qs[itemName] = value.ToString();
            }
            return qs;
        }

        /// <summary>
        /// An XmlArray element name takes precedence over an XmlElement name; an empty ElementName
        /// on either falls back to the property name.
        /// </summary>
        private static string GetItemName(PropertyInfo propertyInfo)
        {
            var itemName = propertyInfo.Name;

            var arrayAttribute = (XmlArrayAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(XmlArrayAttribute));
            var elementAttribute = (XmlElementAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(XmlElementAttribute));
            if (arrayAttribute != null && !string.IsNullOrEmpty(arrayAttribute.ElementName))
            {
                itemName = arrayAttribute.ElementName;
            }
            else if (elementAttribute != null && !string.IsNullOrEmpty(elementAttribute.ElementName))
            {
                itemName = elementAttribute.ElementName;
            }
            return itemName;
        }

        /// <summary>
        /// Converts the text to one of four supported property types; a property of any other type
        /// is left unset without error.
        /// </summary>
        private static void SetSimpleValue(T t, PropertyInfo propertyInfo, string value)
        {
            if (propertyInfo.PropertyType == typeof(string))
            {
                propertyInfo.SetValue(t, value, null);
            }
            else if (propertyInfo.PropertyType == typeof(int))
            {
                // Convert.ToInt32 throws FormatException for non-numeric text such as "abc", which
                // stops the whole Deserialize.
                propertyInfo.SetValue(t, Convert.ToInt32(value), null);
            }
            else if (propertyInfo.PropertyType == typeof(bool))
            {
                propertyInfo.SetValue(t, Convert.ToBoolean(value), null);
            }
            else if (propertyInfo.PropertyType == typeof(Uri))
            {
                // The Uri constructor needs an absolute URI; relative text throws.
                propertyInfo.SetValue(t, new Uri(value), null);
            }
           
        }
    }
}
