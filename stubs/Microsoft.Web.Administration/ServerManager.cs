/*
 * Stand-in for IIS's Microsoft.Web.Administration.ServerManager: sites, applications, application
 * pools, bindings and configuration sections, kept in an applicationHost.config-like XML file.
 * The file is the path given to the constructor, or else applicationHost.config in the folder the
 * environment variable IIS_STANDIN_FOLDER names (default: iis-standin under the temp folder).
 * CommitChanges writes the file, so a later ServerManager (or a later run) reads what was written.
 * Start/Stop only record the state; no web server runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState
    {
        Starting = 0,
        Started = 1,
        Stopping = 2,
        Stopped = 3,
        Unknown = 4
    }

    public sealed class ServerManager : IDisposable
    {
        public const string FolderVariable = "IIS_STANDIN_FOLDER";

        private readonly XDocument _document;

        public string ApplicationHostConfigurationPath { get; }

        public ServerManager()
            : this(DefaultConfigurationPath)
        {
        }

        public ServerManager(string applicationHostConfigurationPath)
        {
            ApplicationHostConfigurationPath = applicationHostConfigurationPath;
            _document = File.Exists(applicationHostConfigurationPath)
                ? XDocument.Load(applicationHostConfigurationPath)
                : new XDocument(new XElement("configuration"));

            var host = Child(_document.Root, "system.applicationHost");
            Sites = ConfigurationElement.Wrap<SiteCollection>(Child(host, "sites"));
            ApplicationPools = ConfigurationElement.Wrap<ApplicationPoolCollection>(Child(host, "applicationPools"));
        }

        public static string DefaultConfigurationPath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(FolderVariable);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "iis-standin");
                }
                return Path.Combine(folder, "applicationHost.config");
            }
        }

        public SiteCollection Sites { get; }

        public ApplicationPoolCollection ApplicationPools { get; }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(_document.Root);
        }

        public void CommitChanges()
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(ApplicationHostConfigurationPath));
            Directory.CreateDirectory(folder);
            _document.Save(ApplicationHostConfigurationPath);
        }

        /// <summary>
        /// Empty in this stub, since it holds only an in-memory XML document. The library's
        /// ServerManager releases its underlying configuration objects when disposed.
        /// </summary>
        public void Dispose()
        {
        }

        internal static XElement Child(XElement parent, string name)
        {
            var child = parent.Element(name);
            if (child == null)
            {
                child = new XElement(name);
                parent.Add(child);
            }
            return child;
        }
    }

    public class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        protected override string ItemName => "site";

        public Site this[string name] => Find("name", name);

        /// <summary>A site with a root application on that folder and one http binding on the port.</summary>
        public Site Add(string name, string physicalPath, int port)
        {
            return Add(name, "http", $"*:{port}:", physicalPath);
        }

        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            var site = AddNew();
            site["name"] = name;
            site["id"] = Items.Select(e => int.TryParse((string)e.Attribute("id"), out var id) ? id : 0).DefaultIfEmpty(0).Max() + 1;
            site.Applications.Add("/", physicalPath);
            site.Bindings.Add(bindingInformation, bindingProtocol);
            return site;
        }
    }

    public class Site : ConfigurationElement
    {
        public string Name
        {
            get => Get("name");
            set => this["name"] = value;
        }

        public long Id => long.TryParse(Get("id"), out var id) ? id : 0;

        public bool ServerAutoStart
        {
            get => GetBool("serverAutoStart", true);
            set => this["serverAutoStart"] = value;
        }

        public ObjectState State => Enum.TryParse(Get("state"), out ObjectState state) ? state : ObjectState.Started;

        public ApplicationCollection Applications => Wrap<ApplicationCollection>(Element);

        public BindingCollection Bindings => Wrap<BindingCollection>(ServerManager.Child(Element, "bindings"));

        public ObjectState Start()
        {
            this["state"] = ObjectState.Started;
            return State;
        }

        public ObjectState Stop()
        {
            this["state"] = ObjectState.Stopped;
            return State;
        }
    }

    public class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        protected override string ItemName => "application";

        public Application this[string path] => Find("path", path);

        public Application Add(string path, string physicalPath)
        {
            var application = AddNew();
            application.Path = path;
            application.VirtualDirectories.Add("/", physicalPath);
            return application;
        }
    }

    public class Application : ConfigurationElement
    {
        public string Path
        {
            get => Get("path");
            set => this["path"] = value;
        }

        public string ApplicationPoolName
        {
            get => Get("applicationPool");
            set => this["applicationPool"] = value;
        }

        public string EnabledProtocols
        {
            get => Get("enabledProtocols", "http");
            set => this["enabledProtocols"] = value;
        }

        public VirtualDirectoryCollection VirtualDirectories => Wrap<VirtualDirectoryCollection>(Element);
    }

    public class VirtualDirectoryCollection : ConfigurationElementCollectionBase<VirtualDirectory>
    {
        protected override string ItemName => "virtualDirectory";

        public VirtualDirectory this[string path] => Find("path", path);

        public VirtualDirectory Add(string path, string physicalPath)
        {
            var directory = AddNew();
            directory.Path = path;
            directory.PhysicalPath = physicalPath;
            return directory;
        }
    }

    public class VirtualDirectory : ConfigurationElement
    {
        public string Path
        {
            get => Get("path");
            set => this["path"] = value;
        }

        public string PhysicalPath
        {
            get => Get("physicalPath");
            set => this["physicalPath"] = value;
        }
    }

    public class BindingCollection : ConfigurationElementCollectionBase<Binding>
    {
        protected override string ItemName => "binding";

        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            var binding = AddNew();
            binding.BindingInformation = bindingInformation;
            binding.Protocol = bindingProtocol;
            return binding;
        }

        public Binding Add(string bindingInformation, byte[] certificateHash, string certificateStoreName)
        {
            var binding = Add(bindingInformation, "https");
            binding.CertificateHash = certificateHash;
            binding.CertificateStoreName = certificateStoreName;
            return binding;
        }
    }

    public class Binding : ConfigurationElement
    {
        public string Protocol
        {
            get => Get("protocol");
            set => this["protocol"] = value;
        }

        public string BindingInformation
        {
            get => Get("bindingInformation");
            set => this["bindingInformation"] = value;
        }

        public string Host => BindingInformation?.Split(':').ElementAtOrDefault(2) ?? string.Empty;

        /// <summary>
        /// The hash is kept only as an uppercase hex attribute of the binding element, so the bytes
        /// { 0xAB, 0x01 } are stored as "AB01" and read back two characters per byte. The library
        /// instead registers the certificate binding with HTTP.sys when changes are committed.
        /// Nothing here reaches HTTP.sys.
        /// </summary>
        public byte[] CertificateHash
        {
            get
            {
                var hex = Get("certificateHash");
                return string.IsNullOrEmpty(hex) ? null : Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            }
            set => this["certificateHash"] = value == null ? null : string.Concat(value.Select(b => b.ToString("X2")));
        }

        public string CertificateStoreName
        {
            get => Get("certificateStoreName");
            set => this["certificateStoreName"] = value;
        }
    }
}
