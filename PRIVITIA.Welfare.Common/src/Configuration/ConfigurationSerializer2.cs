/*
 * Maps objects to dotted configuration keys and back through reflection. Deserialize creates an
 * instance of the target type and fills each writable property from rootKey plus the property's
 * resolved name. It picks list, nested object or simple conversion by the stored item's type.
 * Serialize and SerializeList flatten an object graph into a change set, save it for the domain
 * through ConfigurationDomain.SaveChangeSet, check every result and then reset the manager. Nested
 * objects and list entries are handled by further instances built on the same manager and domain,
 * and on the read side also on the same reader.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;
#endregion


namespace PRIVITIA.Welfare.Common.Configuration {
	public class ConfigurationSerializer2: IConfigurationSerializer {
		#region Private Fields
		private readonly IConfigurationManager _configurationManager;
		private readonly string _domainId;
		/// <summary>
		/// When true, VerifyResult tolerates Failed_DoesNotExist results; every other failure still
		/// throws.
		/// </summary>
		private readonly bool _ignoreMetaKeyDoesNotExist;
		/// <summary>
		/// Optional; when it is null, each Deserialize call asks the manager for a reader for the
		/// domain.
		/// </summary>
		private readonly IConfigurationReader2 _reader;
		#endregion
		#region Construction
		public ConfigurationSerializer2(IConfigurationManager configurationManager, string domainId, bool ignoreMetaKeyDoesNotExist) {
			_configurationManager = configurationManager;
			_domainId = domainId;
			_ignoreMetaKeyDoesNotExist = ignoreMetaKeyDoesNotExist;
		}
		public ConfigurationSerializer2(IConfigurationManager configurationManager, string domainId) : this(configurationManager, domainId, true) {}
		/// <summary>
		/// Chains to the three-argument constructor first, so the ignore flag is already true when
		/// the reader is stored.
		/// </summary>
		public ConfigurationSerializer2(IConfigurationManager configurationManager, string domainId, IConfigurationReader2 reader) : this(configurationManager, domainId, true) {
			_reader = reader;
		}
		#endregion
		#region IConfigurationSerializer Members
		public T Deserialize<T>(string rootKey) {
			return (T)Deserialize(rootKey, typeof(T));
		}
		public object Deserialize(string rootKey, Type type) {
			// The instance's constructor must create any list property, because list items are
			// appended to the property's existing value.
			object res = CreateInstance(type);
			PropertyInfo[] properties = type.GetProperties();
			if (properties.Length == 0) {
				throw new ArgumentException("type " + type.Name + " does not contain any properties");
			}
			IConfigurationReader2 reader = _reader ?? _configurationManager.GetReader(_domainId, null);
			foreach (PropertyInfo propertyInfo in properties) {
				// Read-only properties are skipped, and a key with no stored item leaves the
				// property at its constructed value.
				if (propertyInfo.CanWrite) {
					MetaInformation metaInformation = GetMetaInformation(propertyInfo);
					ConfigurationItem item;
					if (reader.TryGetItem(rootKey + "." + metaInformation.Name, out item)) {
						switch (item.Type) {
							case (ConfigurationValueType.List):
							case (ConfigurationValueType.Node):
								// List and Node items share this branch. A property whose current
								// value is an IList is filled item by item; anything else is
								// deserialized as a nested object at the item's key.
								IList list = propertyInfo.GetValue(res, null) as IList;
								if (list != null) {
									SetListValue(res, propertyInfo, item, metaInformation);
								} else {
									SetNodeValue(res, propertyInfo, item);									
								}
								break;
							default:
								SetSimpleValue(res, propertyInfo, item);
								break;
						}
					}
				}
			}
			return res;
		}
		/// <summary>
		/// Both serialize methods keep the same order: build the change set, save it, throw on a
		/// failed result and only then reset the manager, so a failure skips the reset.
		/// </summary>
		public void Serialize<T>(string rootKey, T value) {
			StateList<ConfigurationValue> changeSet = new StateList<ConfigurationValue>();
			SerializeRaw(changeSet, rootKey, value);
			StateList<ConfigurationValue> result = ConfigurationDomain.SaveChangeSet(_configurationManager, _domainId, changeSet);
			VerifyResult(result);
			_configurationManager.Reset();
		}
		public void SerializeList<T>(string rootKey, IEnumerable<T> values) {
			StateList<ConfigurationValue> changeSet = new StateList<ConfigurationValue>();
			SerializeRawList(changeSet, rootKey, values, typeof(T));
			StateList<ConfigurationValue> result = ConfigurationDomain.SaveChangeSet(_configurationManager, _domainId, changeSet);
			VerifyResult(result);
			_configurationManager.Reset();
		}
		#endregion
		private void VerifyResult(StateList<ConfigurationValue> result) {
			foreach (StateListItem<ConfigurationValue> item in result.RawList) {
				if (item.Result != ItemResult.Succeeded) {
					// Example: with the flag set, a Failed_DoesNotExist result is passed over,
					// while any other non-success throws and names the key.
					if (!_ignoreMetaKeyDoesNotExist || item.Result != ItemResult.Failed_DoesNotExist) {
						throw new ApplicationException("Failed to serialize " + item.Item.Key + ": " + item.ResultMessage);
					}
				}
			}
		}
		/// <summary>
		/// Unlike Deserialize, this method chooses the branch by attributes. Only MetaListAttribute
		/// makes a list and only MetaObjectAttribute a nested object; any other readable property
		/// is written as one string value.
		/// </summary>
		protected void SerializeRaw(StateList<ConfigurationValue> changeSet, string rootKey, object obj) {
			PropertyInfo[] pi = obj.GetType().GetProperties();
			foreach (PropertyInfo propertyInfo in pi) {
				if (propertyInfo.CanRead) {
					MetaInformation metaInformation = GetMetaInformation(propertyInfo);
					string key = rootKey + "." + metaInformation.Name;
					if (metaInformation.Type == MetaInformation.MetaInformationType.List) {
						IEnumerable list = propertyInfo.GetValue(obj, null) as IEnumerable;
						SerializeRawList(changeSet, key, list, metaInformation.ListItemType);
					} else if (metaInformation.Type == MetaInformation.MetaInformationType.Object) {
						SerializeRaw(changeSet, key, propertyInfo.GetValue(obj, null));
					} else {
						SerializeValue(changeSet, key, obj, propertyInfo);
					}
				}
			}
		}
		protected void SerializeRawList(StateList<ConfigurationValue> changeSet, string key, IEnumerable collection, Type type) {
			// Queues a Deleted entry for the list key itself ahead of the numbered entries. It is
			// added to RawList directly, with its state set here.
			changeSet.RawList.AddLast(new StateListItem<ConfigurationValue> {
				State = ItemState.Deleted,
				Item = new ConfigurationValue {
					Key = key,
					Culture = "*-*",
					Type = Contracts.MetaService.V1.ConfigurationValueType.List
				}
			});
			// Entries are numbered from 1, e.g. "Root.Items.1" and "Root.Items.2", the same
			// numbering ConfigurationFileReader gives repeated elements.
			int idx = 1;
			ConfigurationSerializer2 reflectionSerializer = new ConfigurationSerializer2(_configurationManager, _domainId);
			foreach (object item in collection) {
				string listItemKey = string.Format("{0}.{1}", key, idx++);
				// Strings become values directly; any other item is flattened property by property
				// under its numbered key.
				if (item is string) {
					changeSet.Add(new ConfigurationValue {
						Key = listItemKey,
						Value = (string)item,
						State = Contracts.MetaService.V1.State.Hidden,
						Culture = "*-*"
					});
				} else {
					reflectionSerializer.SerializeRaw(changeSet, listItemKey, item);
				}
			}
		}
		private static void SerializeValue(ICollection<ConfigurationValue> changeSet, string key, object t, PropertyInfo propertyInfo) {
			object val = propertyInfo.GetValue(t, null);
			// A null DateTime? is written as an empty string, which SetSimpleValue skips when
			// reading it back. Other nulls also become empty strings below.
			if (val == null && propertyInfo.PropertyType == typeof(DateTime?)) {
				val = string.Empty;
			} else if (val is DateTime) {
				// The round-trip "o" format matches the ParseExact call in SetSimpleValue.
				val = ((DateTime)val).ToString("o");
			} else if (val is double) {
				// Invariant culture always writes "." as the decimal point, e.g. 1.5 becomes
				// "1.5".
				val = ((double)val).ToString(CultureInfo.InvariantCulture);
			}
			ConfigurationValue item = new ConfigurationValue {
				Key = key,
				Value = val == null ? string.Empty : val.ToString(),
				State = Contracts.MetaService.V1.State.Hidden,
				Culture = "*-*"
			};
			changeSet.Add(item);
		}
		public List<T> DeserializeList<T>(string rootKey) {
			List<T> result = new List<T>();
			// Children are enumerated from the manager's reader for the domain, while each child
			// goes through Deserialize, which uses the injected reader when one is set.
			var items = _configurationManager.GetReader(_domainId)[rootKey];
			foreach (var item in items) {
				result.Add(Deserialize<T>(item.Key));
			}
			return result;
		}
		private void SetNodeValue(object t, PropertyInfo propertyInfo, IConfigurationItem item) {
			// The helper gets the same reader, so nested reads come from the same source as the
			// parent.
			ConfigurationSerializer2 helper = new ConfigurationSerializer2(_configurationManager, _domainId, _reader);
			object value = helper.Deserialize(item.Key, propertyInfo.PropertyType);
			propertyInfo.SetValue(t, value, null);
		}
		/// <summary>
		/// Later attributes override earlier ones: the name comes from the property, then XmlArray,
		/// then XmlElement, then Meta. Example: XmlElement("A") plus a Meta name "B" gives "B". The
		/// item type comes from XmlArrayItem unless MetaList sets it, and MetaList also wins over
		/// MetaObject as the kind.
		/// </summary>
		private static MetaInformation GetMetaInformation(MemberInfo propertyInfo) {
			MetaInformation metaInformation = new MetaInformation {
				Name = propertyInfo.Name
			};
			XmlArrayAttribute xmlArrayAttribute = (XmlArrayAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(XmlArrayAttribute));
			if (xmlArrayAttribute != null) {
				metaInformation.Name = xmlArrayAttribute.ElementName;
			}
			XmlArrayItemAttribute xmlArrayItemAttribute = (XmlArrayItemAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(XmlArrayItemAttribute));
			if (xmlArrayItemAttribute != null) {
				metaInformation.ListItemType = xmlArrayItemAttribute.Type;
			}
			XmlElementAttribute xmlElementAttribute = (XmlElementAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(XmlElementAttribute));
			if (xmlElementAttribute != null) {
				metaInformation.Name = xmlElementAttribute.ElementName;
			}
			MetaAttribute metaAttribute = (MetaAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(MetaAttribute));
			if (metaAttribute != null) {
				metaInformation.Name = metaAttribute.Name;
			}
			MetaObjectAttribute metaObjectAttribute = (MetaObjectAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(MetaObjectAttribute));
			if (metaObjectAttribute != null) {
				metaInformation.Type = MetaInformation.MetaInformationType.Object;
			}
			MetaListAttribute metaListAttribute = (MetaListAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(MetaListAttribute));
			if (metaListAttribute != null) {
				metaInformation.Type = MetaInformation.MetaInformationType.List;
				metaInformation.ListItemType = metaListAttribute.ItemType;
			}
			return metaInformation;
		}
		/// <summary>
		/// Appends to what the list already holds, one entry per child of parentItem. String items
		/// are read directly. Any other item type is deserialized from each child's key, so
		/// ListItemType has to come from XmlArrayItemAttribute or MetaListAttribute.
		/// </summary>
		private void SetListValue(object t, PropertyInfo propertyInfo, IConfigurationItem parentItem, MetaInformation metaInformation) {
			object listValue = propertyInfo.GetValue(t, null);
			if (listValue == null) {
				throw new Exception(string.Format("Failed to add list item because list collection is null: {0} ({1})", propertyInfo.Name, propertyInfo.PropertyType));
			}
			IList list = listValue as IList;
			if (list == null) {
				throw new Exception(string.Format("Failed to add list item because list collection is not IList: {0} ({1})", propertyInfo.Name, propertyInfo.PropertyType));
			}
			if (metaInformation.ListItemType == typeof(string)) {
				foreach (IConfigurationItem item in parentItem.Items) {
					list.Add(item.GetString());
				}
			} else {
				ConfigurationSerializer2 helper = new ConfigurationSerializer2(_configurationManager, _domainId, _reader);
				foreach (IConfigurationItem item in parentItem.Items) {
					object val = helper.Deserialize(item.Key, metaInformation.ListItemType);
					list.Add(val);
				}
			}
		}
		/// <summary>
		/// Property types not handled here are left untouched. Any conversion error is rethrown as
		/// an ApplicationException that names the item.
		/// </summary>
		private static void SetSimpleValue(object t, PropertyInfo propertyInfo, ConfigurationItem item) {
			try {
				if (propertyInfo.PropertyType == typeof(string)) {
					propertyInfo.SetValue(t, item.GetString(), null);
				} else if (propertyInfo.PropertyType == typeof(int)) {
					propertyInfo.SetValue(t, item.GetInt(), null);
				} else if (propertyInfo.PropertyType == typeof(bool)) {
					propertyInfo.SetValue(t, item.GetBool(), null);
				} else if (propertyInfo.PropertyType == typeof(Uri)) {
					propertyInfo.SetValue(t, new Uri(item.GetString(), UriKind.RelativeOrAbsolute), null);
				} else if (propertyInfo.PropertyType == typeof(DateTime) || propertyInfo.PropertyType == typeof(DateTime?)) {
					// A ConfigurationDateTimeItem supplies the value through its own getter.
					// Otherwise an empty string leaves the property unchanged, and any other text
					// must be in the "o" format.
					if (item is ConfigurationDateTimeItem) {
						propertyInfo.SetValue(t, item.GetDateTime(), null);
					} else {
						if (!string.IsNullOrEmpty(item.GetString())) {
							propertyInfo.SetValue(t, DateTime.ParseExact(item.GetString(), "o", null), null);
						}
					}
				} else if (propertyInfo.PropertyType == typeof(double)) {
					string val = item.GetString();
					// Example: ".5" becomes "0.5" before parsing; the en-GB culture reads "." as
					// the decimal separator.
					if (val.StartsWith(".")) {
						val = "0" + val;
					}
					propertyInfo.SetValue(t, Convert.ToDouble(val, new CultureInfo("en-GB")), null);
				} else if (propertyInfo.PropertyType.IsEnum) {
					// Parsing is case-sensitive, so the stored text must match the casing of the
					// enum member.
					propertyInfo.SetValue(t, Enum.Parse(propertyInfo.PropertyType, item.GetString(), false), null);
				}
			} catch (Exception ex) {
				throw new ApplicationException(string.Format("Failed to set value ({0}).", item.Name), ex);
			}
		}
		/// <summary>
		/// Per-property result of GetMetaInformation; Type stays Value unless a MetaObject or
		/// MetaList attribute sets it.
		/// </summary>
		private class MetaInformation {
			public enum MetaInformationType {
				Value,
				List,
				Object
			}
			public string Name { get; set; }
			public MetaInformationType Type { get; set; }
			public Type ListItemType { get; set; }
		}
		#region Private Methods
		private static object CreateInstance(Type type) {
			// Uses the type's public parameterless constructor through its assembly; a type
			// without a full name, such as a generic parameter, throws.
			return type.Assembly.CreateInstance(type.FullName ?? throw new ArgumentNullException(nameof(type)));
		}
		#endregion
	}
}
