/*
 * Builds the in-memory tree of configuration items for one domain and UI culture, under a hidden
 * root node. Values come as a flat array of ConfigurationValue with dotted keys, either from the
 * meta service or produced by ReadFileScheme from an XML stream. FillValues then adds them one by
 * one through AddValue. AddValue uses a key-to-item lookup table to find an existing item or to
 * create the item together with any missing parent nodes. m_cacheTable groups those lookup tables
 * by the key prefix that GetCacheKey computes, and Reset uses that prefix to clear a branch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Xml;

using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using ImportCriteria = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ImportCriteria;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Uses the provided proxy to grab configuration values from a specified domain.
    /// </summary>
    internal class ConfigurationRootBase
    {
        /// <summary>
        /// With a level of 1, GetCacheKey cuts a key at its first dot, so "Common.Mail.Host" is
        /// cached under "Common".
        /// </summary>
        internal const int CacheLevel = 1; // anything past this value is not cached
        internal IConfigurationDomain m_domain = null;

        internal CultureInfo m_uICulture = null;
        internal ConfigurationNodeItem m_rootNode = null;
        /// <summary>
        /// Maps a cache key (a key prefix from GetCacheKey) to the lookup table of full keys and
        /// their items. Reset also locks on this dictionary.
        /// </summary>
        internal Dictionary<string, Dictionary<string, ConfigurationItem>> m_cacheTable;

        /// <summary>
        /// Counts only items that AddValue creates. Parent nodes made by GetParentNode and updates
        /// of existing keys are not counted.
        /// </summary>
        internal int m_valueCount;

        public ConfigurationRootBase(IConfigurationDomain domain, CultureInfo uICulture)
        {
            m_domain = domain;
            m_uICulture = uICulture;
            // The root has an empty key. Keys without a dot, such as "Mail", are attached directly
            // to it by GetParentNode.
            m_rootNode = new ConfigurationNodeItem("root", "", State.Hidden);
            m_cacheTable = new Dictionary<string, Dictionary<string, ConfigurationItem>>();
        }

        /// <summary>
        /// Gets the number of cached values.
        /// </summary>
        /// <value>The value count.</value>
        public int ValueCount
        {
            get
            {
                return m_valueCount;
            }
        }

        public ConfigurationItem Root
        {
            get
            {
                return m_rootNode;
            }
        }

        /// <summary>
        /// Reset the local data cache.
        /// </summary>
        /// <param name="keyFilter">The key filter.</param>
        public void Reset(string keyFilter)
        {
            try
            {
                // Holding the lock on m_cacheTable keeps the clear-and-remove steps below from
                // interleaving with other code that locks the same dictionary.
                Monitor.Enter(m_cacheTable);

                Dictionary<string, ConfigurationItem> lookupTable;

                string cacheKey = GetCacheKey(keyFilter);

                if (m_cacheTable.TryGetValue(cacheKey, out lookupTable))
                {
                    // Clears the children of the prefix's own node and removes that node's entry.
                    // Other keys in the same lookup table, and the lookup table itself in
                    // m_cacheTable, are left in place by these steps.
                    ConfigurationNodeItem node = (ConfigurationNodeItem)lookupTable[cacheKey];
                    node.Items.Clear();
                    lookupTable.Remove(cacheKey);
                }
            }
            finally
            {
                Monitor.Exit(m_cacheTable);
            }
        }

        /// <summary>
        /// Gets the cache key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        internal string GetCacheKey(string key)
        {
            // Finds the CacheLevel-th dot, starting the search at index 1. For "Common.Mail.Host",
            // IndexOf('.', 1) gives 6, so the result is "Common". For "Common" it gives -1 and the
            // whole key is returned. An empty key makes IndexOf throw, because start index 1 lies
            // past its end.
            int counter = CacheLevel;
            int pos = 0;

            while (counter > 0)
            {
                pos = key.IndexOf('.', pos + 1);
                counter--;
            }

            if (pos == -1)
            {
                return key;
            }
            else
            {
                return key.Substring(0, pos);
            }
        }

        /// <summary>
        /// Flattens an XML document into string values whose keys are the dotted element names
        /// below the root. The root element's own name is not part of any key. For example,
        /// &lt;root&gt;&lt;Mail&gt;&lt;Host&gt;a&lt;/Host&gt;&lt;/Mail&gt;&lt;/root&gt; yields
        /// Mail.Host = "a". Sibling elements that repeat under the same path become numbered list
        /// entries, as traced further down.
        /// </summary>
        protected ConfigurationValue[] ReadFileScheme(Stream stream)
        {
            var dataFile = System.Xml.XmlReader.Create(stream);
            var values = new List<ConfigurationValue>();
            var missedListKeys = new List<MissedListKey>();
            var currentRowMetaKeysAtDepth = new List<string>();
            var metaKeyCollectionCount = new Dictionary<string, int>();
            var currentMetaKeyAsArray = new List<string>(); ;
            var metaKey = string.Empty;

            // skip to the root element, its children are read below
            while (dataFile.Read())
            {
                if (dataFile.IsStartElement())
                {
                    break;
                }
            }

            // metaKey keeps the path of the last opened element, so each Text node is stored under
            // the element it appears in.
            while (dataFile.Read())
            {
                switch (dataFile.NodeType)
                {
                    case XmlNodeType.Element:
                        currentMetaKeyAsArray.Add(dataFile.LocalName);
                        metaKey = String.Join(".", currentMetaKeyAsArray.ToArray());

                        // XmlReader reports no EndElement for an element like <X/>, so the name is
                        // popped here, right after storing an empty string for it.
                        if (dataFile.IsEmptyElement)
                        {
                            values.Add(CreateConfigurationValue(metaKey, string.Empty));
                            currentMetaKeyAsArray.RemoveAt(currentMetaKeyAsArray.Count - 1);
                        }
                        else
                        {
                            // check to see if we are just adding a new item on the end of a list
                            if (currentRowMetaKeysAtDepth.Count < currentMetaKeyAsArray.Count)
                            {
                                // we have started a new element, so just record the key
                                currentRowMetaKeysAtDepth.Add(metaKey);
                            }
                            else if (currentRowMetaKeysAtDepth[currentMetaKeyAsArray.Count - 1] == metaKey)
                            {
                                // A repeat is detected because currentRowMetaKeysAtDepth still
                                // holds the unnumbered path at this depth. On the first repeat,
                                // the path is registered as a list.
                                if (missedListKeys.Find(mk => mk.Key == metaKey) == null)
                                {
                                    missedListKeys.Add(CreateMissedKey(metaKey));
                                    metaKeyCollectionCount[metaKey] = 2; // start at 2 so we can add clone 1 after we have created it
                                }
                                // Replaces the element name in the path with the ordinal. For
                                // <Items><Item>a</Item><Item>b</Item></Items>, the second Item
                                // becomes "Items.2" and the counter moves to 3.
                                // currentRowMetaKeysAtDepth keeps "Items.Item", so a third Item
                                // also matches and becomes "Items.3".
                                currentMetaKeyAsArray[currentMetaKeyAsArray.Count - 1] = metaKeyCollectionCount[metaKey].ToString();
                                metaKeyCollectionCount[metaKey]++;
                                metaKey = String.Join(".", currentMetaKeyAsArray.ToArray());
                            }
                            else
                            {
                                // we don't have a match of keys but still the same length, must be the start of a new item on the list, so reset keys on list up till now
                                currentRowMetaKeysAtDepth[currentMetaKeyAsArray.Count - 1] = metaKey;
                            }
                        }

                        break;

                    case XmlNodeType.EndElement:
                        // The root's EndElement arrives when the array is already empty, because
                        // the root's start element was consumed before this loop.
                        if (currentMetaKeyAsArray.Count > 0)
                        {
                            currentMetaKeyAsArray.RemoveAt(currentMetaKeyAsArray.Count - 1);
                        }
                        break;

                    case XmlNodeType.Text:
                        values.Add(CreateConfigurationValue(metaKey, dataFile.Value));
                        break;

                    // XmlReader.Read does not stop on attribute nodes, so attributes never become
                    // values.
                    case XmlNodeType.Attribute:
                        break;
                }
            }

            //resolve any missedKeys to mean first item in list is always 1, so we need to add some metadata to help this
            ResolveMissedKeys(missedListKeys, values);

            return values.ToArray();
        }

        /// <summary>
        /// Depth is the zero-based index of the repeated element's segment. For "Items.Item" it is
        /// 1, the segment that ResolveMissedKeys renames.
        /// </summary>
        private MissedListKey CreateMissedKey(string metaKey)
        {
            var mk = new MissedListKey();
            var multiLevelMetaKey = metaKey.Split('.');
            mk.Key = metaKey;
            mk.Depth = multiLevelMetaKey.Length - 1;
            return mk;
        }

        public class MissedListKey
        {
            public string Key { get; set; }
            public int Depth { get; set; }
        }

        /// <summary>
        /// Runs after parsing, because the first list entry's values are emitted before the second
        /// occurrence shows that the path is a list. Each value at or below a list key gets the
        /// segment at Depth set to "1", changing the key in place. For example, "Items.Item"
        /// becomes "Items.1" and "Items.Item.A" becomes "Items.1.A".
        /// </summary>
        private void ResolveMissedKeys(List<MissedListKey> listKeys, List<ConfigurationValue> values)
        {
            string[] multiLevelMetaKey;
            foreach (var listKey in listKeys)
            {
                foreach (var cv in values)
                {
                    if (MissedKeyMatch(listKey, cv.Key))
                    {
                        multiLevelMetaKey = cv.Key.Split('.');
                        multiLevelMetaKey[listKey.Depth] = "1";
                        cv.Key = string.Join(".", multiLevelMetaKey);
                    }
                }
            }
        }

        private bool MissedKeyMatch(MissedListKey missedListKey, string metaKey)
        {
            // The trailing dot stops "Items.Item" from matching a sibling key such as
            // "Items.ItemX".
            if (metaKey == missedListKey.Key || metaKey.StartsWith(missedListKey.Key + ".", StringComparison.Ordinal))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every value read from the XML is a hidden, culture-less string that is imported with
        /// AddValue.
        /// </summary>
        private ConfigurationValue CreateConfigurationValue(string metaKey, string value)
        {
            return new ConfigurationValue
            {
                ImportCriteria = ImportCriteria.AddValue,
                HasCulture = false,
                State = State.Hidden,
                IsSystemValue = false,
                Key = metaKey,
                Type = Contracts.MetaService.V1.ConfigurationValueType.String,
                Value = value
            };
        }

        /// <summary>
        /// A value read from a meta xml file.
        /// </summary>
        public class Value : IConfigurationFileValue
        {
            public string Key { get; set; }
            public string ValueStr { get; set; }
            public State State { get; set; }
            public ConfigurationValueType Type { get; set; }
        }

        /// <summary>
        /// Creates a value of a meta xml file; an element without (or with an unknown) ValueType is a string.
        /// </summary>
        internal static Value CreateValue(string key, string value, string type)
        {
            // A null or unrecognised type name makes Enum.TryParse return false, so the value
            // becomes a String.
            ConfigurationValueType valueType;
            return new Value
            {
                Key = key,
                ValueStr = value,
                State = State.Hidden,
                Type = Enum.TryParse(type, out valueType) ? valueType : ConfigurationValueType.String
            };
        }

        internal ConfigurationItem CreateConfigurationItem(ConfigurationValue cv)
        {
            return CreateConfigurationItem(cv.Key, cv.Value, cv.Type, cv.State);
        }

        /// <summary>
        /// The item's name is the last key segment, so "Mail.Port" gives "Port". Bool, DateTime and
        /// Int text goes through Convert, and any conversion failure surfaces as an Exception
        /// naming the key; for example, Int "12a" fails this way. String and Html keep the text
        /// unchanged. Any other type becomes a node, and its value is dropped.
        /// </summary>
        internal static ConfigurationItem CreateConfigurationItem(string key, string value, ConfigurationValueType type, State state)
        {
            string name;
            int lastPos = key.LastIndexOf('.');

            if (lastPos >= 0)
            {
                name = key.Substring(lastPos + 1);
            }
            else
            {
                name = key;
            }

            ConfigurationItem item = null;

            if (type == Contracts.MetaService.V1.ConfigurationValueType.Bool)
            {
                bool v = false;
                try
                {
                    v = Convert.ToBoolean(value);
                }
                catch (Exception)
                {
                    throw new Exception("Invalid value in key: " + key);
                }

                item = new ConfigurationBoolItem(name, key, v, state);
            }
            else if (type == Contracts.MetaService.V1.ConfigurationValueType.DateTime)
            {
                DateTime v = DateTime.MinValue;
                try
                {
                    v = Convert.ToDateTime(value);
                }
                catch (Exception)
                {
                    throw new Exception("Invalid value in key: " + key);
                }

                item = new ConfigurationDateTimeItem(name, key, v, state);
            }
            else if (type == Contracts.MetaService.V1.ConfigurationValueType.Int)
            {
                int v = 0;

                try
                {
                    v = Convert.ToInt32(value);
                }
                catch (Exception)
                {
                    throw new Exception("Invalid value in key: " + key);
                }

                item = new ConfigurationIntItem(name, key, v, state);
            }
            else if (type == Contracts.MetaService.V1.ConfigurationValueType.String)
            {
                item = new ConfigurationStringItem(name, key, value, state);
            }
            else if (type == Contracts.MetaService.V1.ConfigurationValueType.Html)
            {
                item = new ConfigurationHtmlItem(name, key, value, state);
            }
            else
            {
                item = new ConfigurationNodeItem(name, key, state);
            }
            return item;
        }

        /// <summary>
        /// Builds a hidden intermediate node for a path that has no value of its own, named after
        /// its last segment.
        /// </summary>
        internal ConfigurationItem CreateNodeItem(string key)
        {
            string name = key;
            int lastPos = key.LastIndexOf('.');

            if (lastPos >= 0)
            {
                name = key.Substring(lastPos + 1);
            }

            ConfigurationNodeItem node = new ConfigurationNodeItem(name, key, State.Hidden);

            return node;
        }

        /// <summary>
        /// Walks up the dotted key and creates any missing ancestors. For a first key "A.B.C" in an
        /// empty table, node "A" is created under the root, then "A.B" under "A". Both are
        /// registered in the table, so later siblings reuse them. If the parent key already holds a
        /// value item, the child is added to that item's Items.
        /// </summary>
        internal ConfigurationItem GetParentNode(string childName, Dictionary<string, ConfigurationItem> keyLookupTable)
        {
            ConfigurationItem parentNode = null;
            int pos = childName.LastIndexOf('.');

            if (pos != -1)
            {
                string parentName = childName.Substring(0, pos);

                if (!keyLookupTable.TryGetValue(parentName, out parentNode))
                {
                    parentNode = CreateNodeItem(parentName);
                    // The recursion resolves the grandparent before the new node is attached, so
                    // chains of any depth end at m_rootNode.
                    GetParentNode(parentName, keyLookupTable).Items.Add(parentNode);
                    keyLookupTable[parentName] = parentNode;
                }
            }
            else
            {
                parentNode = m_rootNode;
            }
            return parentNode;
        }

        /// <summary>
        /// Values are applied in array order. When a key appears again later in the array, its text
        /// replaces the earlier one through AddValue.
        /// </summary>
        internal void FillValues(ConfigurationValue[] values, Dictionary<string, ConfigurationItem> keyLookupTable)
        {
            foreach (ConfigurationValue cv in values)
            {
                AddValue(cv, keyLookupTable);
            }
        }

        /// <summary>
        /// A known key only receives the new text through SetValue, so the type and state of the
        /// first item stay. If the key belongs to a node, including a parent made earlier by
        /// GetParentNode, the node's empty SetValue drops the text.
        /// </summary>
        internal void AddValue(ConfigurationValue value, Dictionary<string, ConfigurationItem> keyLookupTable)
        {
            ConfigurationItem item = null;

            if (!keyLookupTable.TryGetValue(value.Key, out item))
            {
                item = CreateConfigurationItem(value);

                GetParentNode(value.Key, keyLookupTable).Items.Add(item);

                // cache
                keyLookupTable[value.Key] = item;

                m_valueCount++;
            }
            else
            {
                item.SetValue(value.Value);
            }
        }
    }
}
