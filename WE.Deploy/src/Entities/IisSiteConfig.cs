/*
 * XML shape of an IIS site: its app pool name and bindings. Everything else is XmlIgnore and
 * filled in code: the resolved pool config, the site name and path, the bindings to remove, and
 * the apps hosted on the site. All lists start empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WE.Deploy.Entities;

[XmlRoot("IisSite")]
public class IisSiteConfig
{
    public string AppPool { get; set; }

    [XmlArray("Bindings")]
    [XmlArrayItem("Binding")]
    public List<IisSiteBindingConfig> Bindings { get; set; }

    [XmlIgnore] public List<IisSiteBindingConfig> RemovedBindings { set; get; }
    [XmlIgnore] public IisAppPoolConfig AppPoolConfig { get; set; }

    [XmlIgnore] public string Name { get; set; }
    [XmlIgnore] public string Path { get; set; }
    [XmlIgnore] public List<IisAppConfig> AppConfigs { get; set; }

    public IisSiteConfig()
    {
        AppConfigs = new List<IisAppConfig>();
        Bindings = new List<IisSiteBindingConfig>();
        RemovedBindings = new List<IisSiteBindingConfig>();
    }

    public override string ToString()
    {
        // The placeholders are out of argument order: {1} is the pool config, {0} the bindings and
        // {2} the path.
        return string.Format("[IisSiteConfig AppPoolConfig={1} Bindings=[{0}] Path={2}]",
            string.Join(",", Bindings.Select(binding => binding.ToString())), AppPoolConfig, Path);
    }
}
