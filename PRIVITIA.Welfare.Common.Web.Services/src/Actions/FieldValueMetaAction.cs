/*
 * Reads configuration values for one domain into FeatureValues and writes FeatureValues back,
 * driven by a dictionary from field name to MetaFieldInfo. A name with a dot, such as "smtp.host",
 * belongs to an object field. Reading groups such names under a FieldValueObject named by the text
 * before the first dot, and strips that prefix from each field. Each value is read with a reader
 * chosen by the field's culture and by whether system fallback is wanted. Writing flattens objects
 * back to dotted names, adds or removes each value through one writer, records problems as
 * messages in a FeatureResult and flushes once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Web.Services.Entities;
using FieldType = PRIVITIA.Welfare.Common.Contracts.Feature.V1.FieldType;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.Common.Web.Services.Actions
{
    public class FieldValueMetaAction
    {
        private readonly IConfigurationManager _configurationManager;
        /// <summary>
        /// Keys are the field names used on both read and write; a dotted key "object.field" marks
        /// a field of an object. Values supply the configuration key, culture, optional declared
        /// type and remove-on-empty flag.
        /// </summary>
        private readonly Dictionary<string, MetaFieldInfo> _nameToMetaFieldInfo;
        private readonly string _domainId;

        public FieldValueMetaAction(IConfigurationManager configurationManager, string domainId,
            Dictionary<string, MetaFieldInfo> nameToMetaFieldInfo)
        {
            // Only the dictionary is checked. The dictionary reference itself is stored, so later
            // changes to it by the caller change what this instance reads and writes.
            if (nameToMetaFieldInfo == null)
            {
                throw new ArgumentNullException(nameof(nameToMetaFieldInfo));
            }

            this._configurationManager = configurationManager;
            this._domainId = domainId;
            this._nameToMetaFieldInfo = nameToMetaFieldInfo;
        }

        [Obsolete("Use ReadMetaValues(bool useSystemFallback)")]
        public FeatureValues ReadMetaValues()
        {
            return this.ReadMetaValues(true);
        }

        public FeatureValues ReadMetaValues(bool useSystemFallback)
        {
            FeatureValues featureValues = new FeatureValues();

            // Top-level fields are exactly the names with no dot anywhere.
            foreach (string key in this._nameToMetaFieldInfo.Keys
                .Where(n => !n.Contains('.')))
            {
                this.ReadAndAddMetaValue(featureValues.Values, key, useSystemFallback);
            }

            //handle object fields
            HashSet<string> objectNames = new HashSet<string>();
            // The object name is the text before the first dot, and the set removes repeats. For
            // example, "smtp.host" and "smtp.port" give one object "smtp", while "a.b.c" gives
            // object "a" with field "b.c".
            this._nameToMetaFieldInfo.Keys
                .Where(n => n.Contains('.'))
                .ForEach(n => objectNames.Add(n.Substring(0, n.IndexOf('.'))));

            foreach (string objectName in objectNames)
            {
                string objectPrefix = objectName + ".";

                FieldValueObject fieldValue = new FieldValueObject()
                {
                    Name = objectName
                };

                //collect the fields of the object
                foreach (string key in this._nameToMetaFieldInfo.Keys
                    .Where(n => n.StartsWith(objectPrefix)))
                {
                    // The full dotted name is passed because ReadAndAddMetaValue uses it as the
                    // dictionary key. The prefix can only be stripped after this loop.
                    this.ReadAndAddMetaValue(fieldValue.Fields, key, useSystemFallback);
                }

                // Turns "smtp.host" into "host". Fields whose keys were missing were never added,
                // so an object can end up with an empty Fields list; it is still appended below.
                fieldValue.Fields.ForEach((FieldValue field) => { field.Name = field.Name.Substring(objectPrefix.Length); });

                featureValues.Values.Add(fieldValue);
            }

            return featureValues;
        }

        private void ReadAndAddMetaValue(ICollection<FieldValue> values, string name, bool useSystemFallback)
        {
            MetaFieldInfo metaFieldInfo = this._nameToMetaFieldInfo[name];
            // A reader is built per field because the culture comes from each field's own
            // MetaFieldInfo. With fallback the manager's general reader is used; without it, the
            // domain-only reader is used.
            IConfigurationReader2 reader = useSystemFallback
                ? this._configurationManager.GetReader(this._domainId, metaFieldInfo.Culture)
                : this._configurationManager.GetDomainReader(this._domainId, metaFieldInfo.Culture);

            // A declared type selects the conversion. Without one, the stored configuration
            // value's own type decides, and a List or Node value then throws out of
            // ReadMetaValues.
            FieldValue value = (metaFieldInfo.Type != null)
                ? ReadMetaValue(reader, name, metaFieldInfo.Key, metaFieldInfo.Type.Value)
                : PrivateReadMetaValue(reader, name, metaFieldInfo.Key);

            // Keys missing from the reader, and unsupported types, yield null and are left out
            // instead of failing.
            if (value != null)
            {
                values.Add(value);
            }
        }


        /// <summary>
        /// Returns null when the key is absent. Otherwise the stored value is converted according
        /// to the declared field type, not the stored type. Bool and Integer become their ToString
        /// text, and DateTime uses the "O" round-trip format.
        /// </summary>
        public static FieldValue ReadMetaValue(IConfigurationReader2 reader, string name, string key, FieldType type)
        {
            if (!reader.ContainsKey(key))
            {
                return null;
            }

            switch (type)
            {
                case FieldType.Bool:
                    return new FieldValueBool
                    {
                        Name = name,
                        Value = reader[key].GetBool().ToString()
                    };
                case FieldType.DateTime:
                    return new FieldValueDateTime
                    {
                        Name = name,
                        Value = reader[key].GetDateTime().ToString("O")
                    };
                case FieldType.Integer:
                    return new FieldValueInteger
                    {
                        Name = name,
                        Value = reader[key].GetInt().ToString()
                    };
                case FieldType.String:
                    return new FieldValueString
                    {
                        Name = name,
                        Value = reader[key].GetString()
                    };
                case FieldType.Password:
                    return new FieldValuePassword
                    {
                        Name = name,
                        Value = reader[key].GetString()
                    };
                case FieldType.ReadOnly:
                    return new FieldValueReadOnly
                    {
                        Name = name,
                        Value = reader[key].GetString()
                    };
                case FieldType.Hidden:
                    return new FieldValueHidden
                    {
                        Name = name,
                        Value = reader[key].GetString()
                    };
                case FieldType.Object:
                    return new FieldValueObject
                    {
                        Name = name,
                        Value = reader[key].GetString()
                    };
                case FieldType.List:
                    return new FieldValueList
                    {
                        Name = name,
                        Value = reader[key].GetString()
                    };
                // Logs the type and returns null, so the caller skips the field without failing.
                default:
                    CreateLog().ReportInformation($"Unsupported Field type: {type}");
                    return null;
            }
        }

        [Obsolete("Use ReadMetaValue(IConfigurationReader2 reader, string name, string key, FieldType type). Support most types.")]
        public static FieldValue ReadMetaValue(IConfigurationReader2 reader, string name, string key)
        {
            return PrivateReadMetaValue(reader, name, key);
        }

        /// <summary>
        /// Converts according to the type stored with the value. A stored Password becomes a plain
        /// FieldValueString here, while the typed overload yields FieldValuePassword.
        /// </summary>
        private static FieldValue PrivateReadMetaValue(IConfigurationReader2 reader, string name, string key)
        {
            if (!reader.ContainsKey(key))
            {
                return null;
            }

            switch (reader[key].Type)
            {
                case ConfigurationValueType.Bool:
                    return new FieldValueBool
                    {
                        Name = name,
                        Value = reader[key].GetBool().ToString()
                    };
                case ConfigurationValueType.DateTime:
                    return new FieldValueDateTime
                    {
                        Name = name,
                        Value = reader[key].GetDateTime().ToString("O")
                    };
                case ConfigurationValueType.Int:
                    return new FieldValueInteger
                    {
                        Name = name,
                        Value = reader[key].GetInt().ToString()
                    };
                // These throws are not caught anywhere in this class, so one such value aborts the
                // whole read.
                case ConfigurationValueType.List:
                    throw new NotSupportedException("List not supported");
                case ConfigurationValueType.Node:
                    throw new NotSupportedException("Object not supported");
                case ConfigurationValueType.String:
                case ConfigurationValueType.Password:
                    return new FieldValueString
                    {
                        Name = name,
                        Value = reader[key].GetString()
                    };
                default:
                    CreateLog().ReportInformation($"Unsupported MetaValue type: {reader[key].Type}");
                    return null;
            }
        }

        /// <summary>
        /// The writer is taken for the domain only; the culture is passed per value in
        /// WriteMetaValue from each field's MetaFieldInfo.
        /// </summary>
        public FeatureResult WriteMetaValues(IEnumerable<FieldValue> values)
        {
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            IConfigurationWriter writer = this._configurationManager.GetWriter(this._domainId);
            return this.WriteMetaValues(writer, values);
        }

        internal FeatureResult WriteMetaValues(IConfigurationWriter writer, IEnumerable<FieldValue> values)
        {
            FeatureResult result = new FeatureResult();

            foreach (FieldValue value in values)
            {
                // An object value is not written under its own name; each of its fields is written
                // as "objectName.fieldName", matching the dotted keys that reading splits apart.
                FieldValueObject fieldValueObject = value as FieldValueObject;
                if (fieldValueObject == null)
                {
                    this.WriteMetaValue(writer, value.Name, value.Value, result);
                }
                else
                {
                    foreach (FieldValue field in fieldValueObject.Fields)
                    {
                        string subFieldName = fieldValueObject.Name + "." + field.Name;
                        this.WriteMetaValue(writer, subFieldName, field.Value, result);
                    }
                }
            }

            try
            {
                // All values are queued first and flushed once. Success is true only when every
                // message succeeded, and with no messages at all All yields true. If Flush throws,
                // Success is not assigned here and the exception text is added as a failed
                // message.
                writer.Flush();

                result.Success = result.Messages.All(m => m.Success);
            }
            catch (Exception ex)
            {
                result.Messages.Add(new FeatureMessage
                {
                    Message = "Failed to save configuration in the MetaService due to: " + ex.Message,
                    Success = false
                });
            }

            return result;
        }

        private void WriteMetaValue(IConfigurationWriter writer, string name, string value, FeatureResult result)
        {
            // Names not in the dictionary are reported as failures and skipped, but the other
            // values are still written.
            if (!this._nameToMetaFieldInfo.ContainsKey(name))
            {
                result.Messages.Add(new FeatureMessage()
                {
                    Message = "Ignoring unsupported value: " + name,
                    Success = false
                });
                return;
            }

            MetaFieldInfo metaFieldInfo = this._nameToMetaFieldInfo[name];
            // Removal happens only when the field allows it and the value is null or "". An empty
            // string on a field without RemoveOnEmpty is written as "", and null on such a field
            // is reported as a failure.
            if (metaFieldInfo.RemoveOnEmpty && string.IsNullOrEmpty(value))
            {
                writer.RemoveValue(metaFieldInfo.CultureString, metaFieldInfo.Key);
            }
            else if (value != null)
            {
                writer.AddValue(metaFieldInfo.CultureString, State.Visible, metaFieldInfo.Key, value);
            }
            else
            {
                result.Messages.Add(new FeatureMessage()
                {
                    Message = "Ignoring null value: " + name,
                    Success = false
                });
            }
        }

        /// <summary>
        /// Builds a new logger on every call. A null or empty domain falls back to
        /// Constants.AccessDomainId, and the callers here pass none.
        /// </summary>
        private static ISysLogBase CreateLog(string domainId = null)
        {
            if (string.IsNullOrEmpty(domainId))
            {
                domainId = Constants.AccessDomainId;
            }

            IConfigurationDomain domain = new GenericConfigurationDomain(domainId);
            return new SysLog(nameof(FieldValueMetaAction), domain);
        }
    }
}
