/*
 * Builds an XML configuration in memory and writes it only when Save is called. The constructor
 * loads the file at the path if it exists, or else starts from an empty configuration root. Each
 * Add either creates an add element or overwrites the value of the one with the same key, so
 * repeated runs update entries instead of duplicating them.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>
    /// Writes the configuration file a maintenance job reads: job values as &lt;add key value/&gt; under the root,
    /// and values of an element (e.g. a domain) under &lt;domain name="..."&gt;. An existing file is updated.
    /// </summary>
    public class MaintenanceJobConfigurationHandler
    {
        private readonly string _path;
        private readonly XDocument _document;

        public MaintenanceJobConfigurationHandler(string path)
        {
            _path = path;
            _document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("configuration"));
        }

        public void Add(string key, string value)
        {
            Set(_document.Root, key, value);
        }

        public void Add(string elementName, string name, string key, string value)
        {
            // Sections are matched by element name and name attribute, and the first match is
            // reused, so calling Add("domain", "D1", ...) twice fills one section.
            var element = _document.Root.Elements(elementName).FirstOrDefault(e => (string)e.Attribute("name") == name);
            if (element == null)
            {
                element = new XElement(elementName, new XAttribute("name", name));
                _document.Root.Add(element);
            }

            Set(element, key, value);
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            _document.Save(_path);
        }

        /// <summary>
        /// A null value is stored as an empty value attribute; when several add elements share a
        /// key, only the first is updated.
        /// </summary>
        private static void Set(XElement parent, string key, string value)
        {
            var add = parent.Elements("add").FirstOrDefault(e => (string)e.Attribute("key") == key);
            if (add == null)
            {
                parent.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", value ?? string.Empty)));
            }
            else
            {
                add.SetAttributeValue("value", value ?? string.Empty);
            }
        }
    }
}
