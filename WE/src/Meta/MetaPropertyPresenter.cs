/*
 * Turns chosen properties of an object into a MetaBundle: a format string with numbered
 * placeholders plus the array of values that fill them. Mappings added through AddMap are applied
 * in insertion order, and each reads one property by name through reflection. Unknown property
 * names and null values are skipped, and so are default values when the map asks for filtering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WE.Meta
{
    public class MetaPropertyPresenter
    {
        private readonly IList<KeyPropertyMap> _mappings;

        public MetaPropertyPresenter()
        {
            _mappings = new List<KeyPropertyMap>();
        }

        public void AddMap(KeyPropertyMap keyPropertyMap)
        {
            _mappings.Add(keyPropertyMap);
        }

        /// <summary>
        /// The counter i numbers placeholders across all emitted entries, so each index in
        /// FormatString matches a position in MetaKeys.
        /// </summary>
        public MetaBundle GenerateMetaBundle(object propertyObject)
        {
            IList<string> formatPlaceholders = new List<string>();
            IList<string> metaKeys = new List<string>();
            var propertyObjectType = propertyObject.GetType();
            var i = 0;
            foreach (KeyPropertyMap map in _mappings)
            {
                var prop = propertyObjectType.GetProperty(map.PropertyName);
                if (prop != null)
                {
                    object propVal = prop.GetValue(propertyObject, null);
                    if (propVal != null)
                    {
                        if (map.FilterDefault)
                        {
                            if (map.DefaulValue != null)
                            {
                                // For collections the configured default is compared with Count,
                                // so a DefaulValue of 0 skips empty lists; otherwise the value
                                // itself is compared.
                                if (propVal is ICollection && (propVal as ICollection).Count.Equals(map.DefaulValue)) continue;
                                if (propVal.Equals(map.DefaulValue)) continue;
                            }
                            else
                            {
                                // With no configured default, the property type's own default is
                                // used via IsDefault.
                                if (IsDefault(prop.PropertyType, propVal)) continue;
                            }
                        }
                        if (map.Resolver != null)
                        {
                            propVal = map.Resolver(propVal);
                        }
                        if (map.ValueIsMetaKey)
                        {
                            // Key and value both become placeholders filled from MetaKeys;
                            // starting at i = 0 this adds "{0}: {1}" and leaves i at 2.
                            formatPlaceholders.Add(string.Concat("{", i++, "}: {", i++, "}"));
                            metaKeys.Add(map.KeyName);
                            metaKeys.Add(propVal != null ? propVal.ToString() : null);
                        }
                        else
                        {
                            // Only the key is a placeholder here and the value text goes straight
                            // into the format string, giving for example "{2}: 42" with one
                            // MetaKeys entry.
                            formatPlaceholders.Add(string.Concat("{", i++, "}: ", propVal != null ? propVal.ToString() : null));
                            metaKeys.Add(map.KeyName);
                        }
                    }
                }
            }
            string format = string.Join(", ", formatPlaceholders);
            return new MetaBundle { FormatString = format, MetaKeys = metaKeys.ToArray() };
        }

        /// <summary>
        /// Value types compare against a fresh instance, such as 0 for int or false for bool; for
        /// reference types only null counts, which GenerateMetaBundle has already skipped.
        /// </summary>
        public bool IsDefault(Type type, object propertyValue)
        {
            if (type.IsValueType)
            {
                Object obj = Activator.CreateInstance(type);
                return propertyValue.Equals(obj);
            }

            return (propertyValue == null);
        }
    }
}
