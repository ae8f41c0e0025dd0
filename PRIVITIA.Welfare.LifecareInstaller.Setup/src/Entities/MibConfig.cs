/*
 * Serves as the XmlSerializer model of a mib document, with a version attribute, port_numbers
 * intervals, and modules that each carry listeners. The AddIfNeeded methods merge new modules and
 * intervals into a loaded document without duplicates, and IsModified reports whether any merge
 * added something, so a caller can tell whether the document needs writing back. The flag is a
 * private field, which XmlSerializer ignores, so a freshly deserialized config always starts
 * unmodified.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    [XmlRoot("mib")]
    public class MibConfig
    {
        private bool _isModified;
        [XmlAttribute("version")]
        public int Version { get; set; }

        [XmlArray("port_numbers")]
        [XmlArrayItem("interval")]
        public List<MibPortInterval> PortIntervals { get; set; }

        [XmlArray("modules")]
        [XmlArrayItem("module")]
        public List<MibModule> Modules { get; set; }

        public MibConfig()
        {
            PortIntervals = new List<MibPortInterval>();
            Modules = new List<MibModule>();
        }

        public bool IsModified()
        {
            return _isModified;
        }

        /// <summary>
        /// Brokers are deduplicated by port or filter, so several brokers can coexist. Any other
        /// module type is allowed only once, matched by type ignoring case.
        /// </summary>
        public void AddIfNeeded(MibModule module)
        {
            if (module.Type.Equals("broker", StringComparison.InvariantCultureIgnoreCase))
            {
                if (!ExistBroker(module))
                {
                    Modules.Add(module);
                    _isModified = true;
                }
            }
            else
            {
                if (!Modules.Any(m => m.Type.Equals(module.Type, StringComparison.InvariantCultureIgnoreCase)))
                {
                    Modules.Add(module);
                    _isModified = true;
                }
            }
        }

        public void AddIfNeeded(MibPortInterval interval)
        {
            // Intervals are matched by exact, case-sensitive name, so an interval with a known
            // name is not added even if its range differs.
            if (!PortIntervals.Any(m => m.Name.Equals(interval.Name)))
            {
                PortIntervals.Add(interval);
                _isModified = true;
            }
        }

        /// <summary>
        /// A new broker counts as existing if any existing module of any type listens on one of its
        /// ports, compared as strings, or has an equal filter. A new broker without listeners never
        /// matches because the outer loop does not run; a new broker on 7010 is skipped if any
        /// module already listens on 7010.
        /// </summary>
        private bool ExistBroker(MibModule newModule)
        {
            foreach (MibPortListener newPortListener in newModule.PortListeners)
            {
                foreach (MibModule existingModule in Modules)
                {
                    if (existingModule.PortListeners.Any(existingPortListener => existingPortListener.Port == newPortListener.Port))
                    {
                        return true;
                    }
                    if (newModule.Filter != null && newModule.Filter.Equals(existingModule.Filter))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    [XmlRoot("module")]
    public class MibModule
    {
        [XmlElement("type")]
        public string Type { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("filter")]
        public string Filter { get; set; }

        [XmlElement("listener")]
        public List<MibPortListener> PortListeners { get; set; }

        // the first mib format wrote name, type and filter as attributes of the module (MibConfigUtil maps them)
        [XmlAttribute("name")]
        public string NameAttribute { get; set; }

        [XmlAttribute("type")]
        public string TypeAttribute { get; set; }

        [XmlAttribute("filter")]
        public string FilterAttribute { get; set; }

        public MibModule()
        {
            PortListeners = new List<MibPortListener>();
        }

        /// <summary>
        /// The port is formatted with the invariant culture so the XML text does not depend on the
        /// machine's culture.
        /// </summary>
        public static MibModule Create(string name, string type, string filter, int servicePort)
        {
            return Create(name, type, filter, servicePort.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A blank filter leaves Filter null and a missing port adds no listener; a given port
        /// becomes a single listener of type service.
        /// </summary>
        public static MibModule Create(string name, string type, string filter = null, string servicePort = null)
        {
            var mibModule = new MibModule { Name = name, Type = type };
            if (!string.IsNullOrWhiteSpace(filter))
                mibModule.Filter = filter;
            if (!string.IsNullOrEmpty(servicePort))
                mibModule.PortListeners.Add(new MibPortListener { Type = "service", Port = servicePort });
            return mibModule;
        }
    }

    [XmlRoot("interval")]
    public class MibPortInterval
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("min")]
        public int Min { get; set; }

        [XmlAttribute("max")]
        public int Max { get; set; }

        public static MibPortInterval Create(string name, int min, int max)
        {
            return new MibPortInterval { Name = name, Min = min, Max = max };
        }
    }

    [XmlRoot("listener")]
    public class MibPortListener
    {
        [XmlAttribute("type")]
        public string Type { get; set; }

        /// <summary>
        /// Port is kept as text, so duplicate checks compare strings: 80 and 080 count as different
        /// ports.
        /// </summary>
        [XmlAttribute("port")]
        public string Port { get; set; }
    }
}
