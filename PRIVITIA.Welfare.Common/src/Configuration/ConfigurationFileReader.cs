/*
 * Flattens an XML document into a list of values keyed by dotted element paths, and the root
 * element's name is left out of every key. Read walks the elements with a stack of local names. It
 * passes each key, the element text and the ValueType attribute to the caller's factory. Repeated
 * sibling elements form a list: the second and later ones get numbered path segments as they are
 * read. The first one was already emitted under its plain name, so ResolveMissedKeys renames it to
 * "1" after the pass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace PRIVITIA.Welfare.Common.Configuration {
    public class ConfigurationFileReader<T> where T : IConfigurationFileValue {
        /// <summary>
        /// Receives the dotted key, the element text (empty for a self-closing element) and the
        /// ValueType attribute, which is null when the element has none.
        /// </summary>
        public delegate T CreateValue(string key, string value, string type);

        #region ListMetas
        /// <summary>
        /// Records a path that turned out to repeat; Depth is the index of its last segment, the
        /// segment that is rewritten as "1".
        /// </summary>
        private class MissedListKey {
            public string Key { get; set; }
            public int Depth { get; set; }
        }

        /// <summary>
        /// Example: "Items.Item" splits into two parts, so Depth is 1.
        /// </summary>
        private static MissedListKey CreateMissedKey(string metaKey) {
            string[] parts = metaKey.Split('.');
            return new MissedListKey { Key = metaKey, Depth = parts.Length - 1 };
        }

        private static void ResolveMissedKeys(IEnumerable<MissedListKey> listKeys, List<T> values) {
            foreach (MissedListKey missedListKey in listKeys) {
                foreach (T item in values) {
                    if (MissedKeyMatch(missedListKey, item.Key)) {
                        string[] parts = item.Key.Split('.');
                        parts[missedListKey.Depth] = "1";
                        item.Key = string.Join(".", parts);
                    }
                }
            }
        }

        /// <summary>
        /// The trailing dot keeps "Items.Item" from matching "Items.Items" but still catches
        /// children such as "Items.Item.Name".
        /// </summary>
        private static bool MissedKeyMatch(MissedListKey missedListKey, string metaKey) {
            return metaKey == missedListKey.Key || metaKey.StartsWith(missedListKey.Key + ".");
        }
        #endregion
    
        public IEnumerable<T> Read(Stream stream, CreateValue createValue) {
            string metaKey = string.Empty;
            XmlReader reader = XmlReader.Create(stream);
            List<T> values = new List<T>();
            List<MissedListKey> listKeys = new List<MissedListKey>();
            List<string> listMetaKeys = new List<string>();
            Dictionary<string, int> lookUp = new Dictionary<string, int>();
            List<string> keyParts = new List<string>();
            string type = string.Empty;
            // Consumes the root start element, so its name never becomes part of a key.
            while (reader.Read()) {
                if (!reader.IsStartElement()) {
                    continue;
                }
                break;
            }
            while (reader.Read()) {
                switch (reader.NodeType) {
                    case XmlNodeType.Element:
                        // The following text node reuses type, so the value gets the attribute of
                        // the element that holds the text.
                        type = reader.GetAttribute("ValueType");
                        keyParts.Add(reader.LocalName);
                        metaKey = string.Join(".", keyParts.ToArray());
                        // A self-closing element yields its value at once and pops its name,
                        // because no EndElement follows it. It never takes part in list numbering.
                        if (reader.IsEmptyElement) {
                            T item = createValue(metaKey, string.Empty, type);
                            values.Add(item);
                            keyParts.RemoveAt(keyParts.Count - 1);
                        } else {
                            // listMetaKeys holds, per depth, the last unnumbered path opened
                            // there; the first time a depth is reached, the path is simply
                            // recorded.
                            if (listMetaKeys.Count < keyParts.Count) {
                                listMetaKeys.Add(metaKey);
                            } else {
                                // The same path as the previous sibling at this depth means a
                                // repeated element. Example: the second Items/Item gets counter 2,
                                // so its key becomes "Items.2" and the counter moves to 3.
                                // listMetaKeys keeps "Items.Item", so a third sibling still
                                // matches.
                                if (listMetaKeys[keyParts.Count - 1] == metaKey) {
                                    if (listKeys.Find(mk => mk.Key == metaKey) == null) {
                                        listKeys.Add(CreateMissedKey(metaKey));
                                        lookUp[metaKey] = 2;
                                    }
                                    keyParts[keyParts.Count - 1] = lookUp[metaKey].ToString(CultureInfo.InvariantCulture);
                                    lookUp[metaKey] = lookUp[metaKey] + 1;
                                    metaKey = string.Join(".", keyParts.ToArray());
                                } else {
                                    listMetaKeys[keyParts.Count - 1] = metaKey;
                                }
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // The guard covers the root's EndElement, whose name was never pushed.
                        if (keyParts.Count > 0) {
                            keyParts.RemoveAt(keyParts.Count - 1);
                        }
                        break;
                    case XmlNodeType.Text:
                        T v = createValue(metaKey, reader.Value, type);
                        values.Add(v);
                        break;
                }
            }
            // Example: the first Item was emitted as "Items.Item" and becomes "Items.1" here.
            ResolveMissedKeys(listKeys, values);
            return values;
        }
    }
}
