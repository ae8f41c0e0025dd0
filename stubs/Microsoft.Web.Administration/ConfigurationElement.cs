/*
 * Stand-in for IIS's Microsoft.Web.Administration (ConfigurationElement, its collections, and
 * the applicationHost configuration sections). An element is a node of the XML file ServerManager
 * keeps; attributes are read and written through the indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ConfigurationElement
    {
        internal XElement Element { get; private set; }

        internal void Attach(XElement element)
        {
            Element = element;
        }

        public object this[string attributeName]
        {
            // A read gives the raw attribute text, or null when the attribute is absent, where the
            // library returns a value typed and defaulted by the IIS schema. A write stores a bool
            // as "true" or "false" and any other value through ToString.
            get => Element.Attribute(attributeName)?.Value;
            set => Element.SetAttributeValue(attributeName, value is bool b ? (b ? "true" : "false") : value?.ToString());
        }

        public object GetAttributeValue(string attributeName) => this[attributeName];

        public void SetAttributeValue(string attributeName, object value) => this[attributeName] = value;

        public ConfigurationElement GetChildElement(string elementName)
        {
            return Wrap<ConfigurationElement>(ServerManager.Child(Element, elementName));
        }

        public ConfigurationElementCollection GetCollection()
        {
            return Wrap<ConfigurationElementCollection>(Element);
        }

        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            return GetChildElement(collectionName).GetCollection();
        }

        internal string Get(string name, string defaultValue = null) => Element.Attribute(name)?.Value ?? defaultValue;

        internal bool GetBool(string name, bool defaultValue = false) => bool.TryParse(Get(name), out var value) ? value : defaultValue;

        internal static T Wrap<T>(XElement element) where T : ConfigurationElement, new()
        {
            var wrapper = new T();
            wrapper.Attach(element);
            return wrapper;
        }
    }

    /// <summary>A collection element: its children named "add" (or the item name given) are the items.</summary>
    public class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
    {
        public int Count => Items.Count();

        public ConfigurationElement this[int index] => Wrap<ConfigurationElement>(Items.ElementAt(index));

        private IEnumerable<XElement> Items => Element.Elements().Where(e => e.Name.LocalName != "clear" && e.Name.LocalName != "remove");

        public ConfigurationElement CreateElement(string elementName = "add")
        {
            return Wrap<ConfigurationElement>(new XElement(elementName));
        }

        public ConfigurationElement Add(ConfigurationElement element)
        {
            Element.Add(element.Element);
            return element;
        }

        public void Remove(ConfigurationElement element)
        {
            Items.FirstOrDefault(e => e == element.Element)?.Remove();
        }

        public void Clear()
        {
            Element.RemoveNodes();
        }

        public IEnumerator<ConfigurationElement> GetEnumerator()
        {
            return Items.Select(Wrap<ConfigurationElement>).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Typed collection of child elements named <c>itemName</c>.</summary>
    public abstract class ConfigurationElementCollectionBase<T> : ConfigurationElement, IEnumerable<T> where T : ConfigurationElement, new()
    {
        protected abstract string ItemName { get; }

        internal IEnumerable<XElement> Items => Element.Elements(ItemName);

        public int Count => Items.Count();

        public T this[int index] => Wrap<T>(Items.ElementAt(index));

        public void Remove(T element)
        {
            Items.FirstOrDefault(e => e == element.Element)?.Remove();
        }

        public void RemoveAt(int index)
        {
            Items.ElementAt(index).Remove();
        }

        public void Clear()
        {
            Items.ToList().ForEach(e => e.Remove());
        }

        protected T AddNew()
        {
            var element = new XElement(ItemName);
            Element.Add(element);
            return Wrap<T>(element);
        }

        protected T Find(string attribute, string value)
        {
            var element = Items.FirstOrDefault(e => string.Equals((string)e.Attribute(attribute), value, StringComparison.OrdinalIgnoreCase));
            return element == null ? null : Wrap<T>(element);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.Select(Wrap<T>).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationSection : ConfigurationElement
    {
    }

    /// <summary>
    /// Sections by path ("system.webServer/security/access"); a location path ("Site/app") keeps
    /// the section under a location element of that path, as applicationHost.config does.
    /// </summary>
    public class Configuration
    {
        private readonly XElement _root;

        internal Configuration(XElement root)
        {
            _root = root;
        }

        public ConfigurationSection GetSection(string sectionPath)
        {
            return GetSection(sectionPath, null);
        }

        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            var parent = _root;
            if (!string.IsNullOrEmpty(locationPath))
            {
                parent = _root.Elements("location").FirstOrDefault(l => string.Equals((string)l.Attribute("path"), locationPath, StringComparison.OrdinalIgnoreCase));
                if (parent == null)
                {
                    parent = new XElement("location", new XAttribute("path", locationPath));
                    _root.Add(parent);
                }
            }

            // Any section path is taken, and each missing element along it is created, with no
            // schema check. The library instead rejects section paths that its schema does not
            // define.
            foreach (var name in sectionPath.Split('/'))
            {
                parent = ServerManager.Child(parent, name);
            }

            return ConfigurationElement.Wrap<ConfigurationSection>(parent);
        }
    }
}
