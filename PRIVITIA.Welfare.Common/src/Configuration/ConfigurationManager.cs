using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Services.Protocols;
using System.Globalization;

using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Manages all configuration data aggregating configurations from multiple .NET 
    /// tiers like client, application, component, and within each one the 
    /// configuration from different enviroments like production, acceptance, test 
    /// and development.
    /// </summary>
    public class ConfigurationManager
    {
        static Uri s_metaServiceUri = null;
        static Uri s_metaServiceLocal = null;
        static FileSystemWatcher s_localConfigurationWatcher = null;
        static List<ConfigurationDomain> s_DomainList = new List<ConfigurationDomain>();
        static IConfigurationRootFactory s_rootFactory = null;
        static int s_apiVersion = 0;

        /// <summary>
        /// The configuration manager as an IConfigurationManager.
        /// </summary>
        public static IConfigurationManager Instance { get; } = new ConfigurationManagerImpl();

        /// <summary>
        /// Gets the id of the system domain.
        /// </summary>
        public static string SystemDomainId
        {
            get
            {
                return SystemDomain.DomainId;
            }
        }

        /// <summary>
        /// Gets the API version of the meta service (read once per MetaServiceUri).
        /// </summary>
        public static int ApiVersion
        {
            get
            {
                if (s_apiVersion == 0)
                {
                    s_apiVersion = ConfigurationClient.ReadApiVersion(MetaServiceUri);
                }
                return s_apiVersion;
            }
        }

        internal static int KnownApiVersion
        {
            get
            {
                return s_apiVersion;
            }
        }

        /// <summary>
        /// Gets the factory of the configuration roots the readers read from.
        /// </summary>
        public static IConfigurationRootFactory ConfigurationRootFactory
        {
            get
            {
                lock (s_DomainList)
                {
                    if (s_rootFactory == null)
                    {
                        s_rootFactory = new ConfigurationRootFactory(Instance, ApiVersion, -1);
                    }
                    return s_rootFactory;
                }
            }
        }

        static ConfigurationManager()
        {
            CreateConfigurationFileWatcher();
        }


        public static bool IsInitialized
        {
            get
            {
                return s_metaServiceUri != null
                    || !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["MetaServiceUri"]);
            }
        }

        public static bool HasLocalSettings
        {
            get
            {
                return MetaServiceLocal != null;
            }
        }

        public static Uri MetaServiceLocal
        {
            get
            {
                if (s_metaServiceLocal == null)
                {
                    var localMeta = System.Configuration.ConfigurationManager.AppSettings["MetaServiceLocal"];
                    if (!string.IsNullOrEmpty(localMeta))
                    {
                        s_metaServiceLocal = CreateMetaServiceUriFromString(localMeta);
                    }
                }
                return s_metaServiceLocal;
            }
            set
            {
                s_metaServiceLocal = value;
            }
        }

        static List<ConfigurationDomain> DomainList
        {
            get
            {
                lock (s_DomainList)
                {
                    if (s_DomainList.Count == 0)
                    {
                        if (IsFileScheme)
                        {
                            s_DomainList.Add(SystemDomain);
                        }
                        else
                        {
                            ProviderWS proxy = new ProviderWS();
                            ListDomainsRequest request = new ListDomainsRequest();
                            ListDomainsResponse response = new ListDomainsResponse();

                            request.Domain = string.Empty;

                            InitializeClientProxy(proxy);

                            response = proxy.ListDomains(request);

                            foreach (ConfigurationDomainInfo domInfo in response.Domains)
                            {
                                s_DomainList.Add(new ConfigurationDomain(domInfo));
                            }
                        }
                    }
                }
                return s_DomainList;
            }
        }

        /// <summary>
        /// Gets or sets the url for the meta service. Will be appended with "/WS/V1" if missing.
        /// To check for availability use IsInitialized property.
        /// </summary>
        public static Uri MetaServiceUri
        {
            get
            {
                if (s_metaServiceUri == null)
                {
                    string metaServiceUri = System.Configuration.ConfigurationManager.AppSettings["MetaServiceUri"];

                    MetaServiceUri = CreateMetaServiceUriFromString(metaServiceUri);
                }
                return s_metaServiceUri;
            }
            set
            {
                if (!IsFileOrResource(value.Scheme))
                {
                    // was passed the full url to the metaservice
                    if (value.LocalPath.Contains(".asmx"))
                    {
                        throw new ApplicationException("SericeUrl must point to service root!");
                    }

                    if (!value.LocalPath.Contains("/WS/"))
                    {
                        if (value.Segments.Length == 1)
                        {
                            // default version
                            value = new Uri(value, "/PRIVITIA.Welfare.Common.MetaService/WS/V1");
                        }
                        else
                        {
                            // assume version is always right
                            value = new Uri(value, value.LocalPath + "/WS/V1");
                        }
                    }
                }

                s_metaServiceUri = value;

                Reset();
            }
        }

        private static Uri CreateMetaServiceUriFromString(string metaServiceUri)
        {
            if (string.IsNullOrEmpty(metaServiceUri))
            {
                throw new ApplicationException("Meta Service URI must be set!");
            }

            // make absolute uris
            if (metaServiceUri.StartsWith("file://"))
            {
                MakeAbsolutePath(ref metaServiceUri);
            }
            return new Uri(metaServiceUri);
        }


        /// <summary>
        /// Gets the application directory.
        /// </summary>
        /// <value>The application directory.</value>
        public static string ApplicationDirectory
        {
            get
            {
                if (!string.IsNullOrEmpty(HostingEnvironment.ApplicationPhysicalPath))
                {
                    return HostingEnvironment.ApplicationPhysicalPath;
                }

                string applicationDirectory = Assembly.GetExecutingAssembly().Location;

                int pos = applicationDirectory.LastIndexOf('\\');
                if (pos == -1)
                {
                    pos = applicationDirectory.LastIndexOf('/');
                }

                return applicationDirectory.Substring(0, pos + 1);
            }
        }

        /// <summary>
        /// Makes the absolute path.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public static void MakeAbsolutePath(ref string uri)
        {
            if (uri.Contains("~"))
            {
                int pos = uri.IndexOf('~');
                uri = "file://" + ApplicationDirectory + uri.Substring(pos + 2);
            }
        }

        /// <summary>
        /// Gets the master base service url.
        /// </summary>
        /// <value>The master base service url.</value>
        public static Uri MetaServiceBaseUri
        {
            get
            {
                string baseUri = MetaServiceUri.Scheme + "://" + MetaServiceUri.Authority;

                foreach (string urlPart in MetaServiceUri.Segments)
                {
                    if (urlPart.ToLower() == "ws/")
                    {
                        break;
                    }

                    baseUri += urlPart;
                }
                return new Uri(baseUri);
            }
        }

        /// <summary>
        /// Gets or sets the service URL.
        /// </summary>
        /// <value>The service URL.</value>
        public static string ServiceUrl
        {
            get
            {
                return MetaServiceUri.ToString();
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ApplicationException("ServiceUrl cannot be null");
                }

                MetaServiceUri = new Uri(value);
            }
        }
        /// <summary>
        /// Helper method.
        /// </summary>
        /// <param name="value">The value to check</param>
        /// <returns>true if the scheme is either "file" or "res"</returns>
        private static bool IsFileOrResource(string value)
        {
            return value == "file"
                || value == "res";
        }


        /// <summary>
        /// Gets a value indicating whether this instance uses file scheme to access data.
        /// </summary>
        /// <value><c>true</c> if this instance is file scheme; otherwise, <c>false</c>.</value>
        public static bool IsFileScheme
        {
            get
            {
                return IsFileOrResource(MetaServiceUri.Scheme);
            }
        }

        /// <summary>
        /// Gets the system domain.
        /// </summary>
        /// <value>The system domain.</value>
        public static ConfigurationDomain SystemDomain
        {
            get
            {
                return GetDomain("*");
            }
        }

        /// <summary>
        /// Gets the application key.
        /// </summary>
        /// <value>The application key.</value>
        public static string ApplicationKey
        {
            get
            {
                string applicationKey = System.Configuration.ConfigurationManager.AppSettings["ApplicationKey"];

                if (string.IsNullOrEmpty(applicationKey))
                {
                    ApplicationKeyAttribute attribute = Attribute.GetCustomAttribute(Assembly.GetCallingAssembly(), typeof(ApplicationKeyAttribute))
                        as ApplicationKeyAttribute;

                    if (attribute != null)
                    {
                        applicationKey = attribute.ApplicationKey;
                    }
                    else
                    {
                        applicationKey = AppDomain.CurrentDomain.FriendlyName;
                    }
                }

                return applicationKey;
            }
        }

        /// <summary>
        /// Initializes the client proxy.
        /// </summary>
        /// <param name="clientProxy">The client proxy.</param>
        public static void InitializeClientProxy(HttpWebClientProtocol clientProxy)
        {
            // reset the url, and fix up V1 as a version string
            int pos = clientProxy.Url.LastIndexOf('/');

            clientProxy.Url = ServiceUrl + clientProxy.Url.Substring(pos);
        }

        /// <summary>
        /// Initializes the client proxy.
        /// </summary>
        /// <param name="clientProxy">The client proxy.</param>
        /// <param name="executionContext">The execution context.</param>
        public static void InitializeClientProxy(HttpWebClientProtocol clientProxy, ExecutionContext executionContext)
        {
            InitializeClientProxy(clientProxy);

            string userToken = null;

            if (executionContext.Properties.TryGetValue("MetaUserToken", out userToken))
            {
                clientProxy.Url += "?UserToken=" + HttpUtility.UrlEncode(userToken);
            }
            clientProxy.Timeout = 420000;
        }

        /// <summary>
        /// Reset all domains and domain information.
        /// </summary>
        public static void Reset()
        {
            // the roots are created again, for the API version of the (new) meta service
            s_rootFactory?.Reset();
            s_rootFactory = null;
            s_apiVersion = 0;

            s_DomainList = new List<ConfigurationDomain>();

            ((ConfigurationManagerImpl)Instance).OnResetCache();
        }

        /// <summary>
        /// Reset all cached data and let it be read again.
        /// </summary>
        /// <param name="domain">The domain.</param>
        public static void Reset(string domain)
        {
            ConfigurationReader.Reset(GetDomain(domain));

            s_DomainList = new List<ConfigurationDomain>();
        }

        /// <summary>
        /// Reset the cached data of a domain and let it be read again.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        public static void ResetDomain(string domainId)
        {
            Reset(domainId);
        }

        public static void Reset(IConfigurationDomain domain, CultureInfo culture, string keyFilter)
        {
            ConfigurationReader.Reset(GetDomain(domain), culture, keyFilter);
        }

        /// <summary>
        /// Gets the reader.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <returns>The reader that is possible to read configuration values from.</returns>
        public static ConfigurationReader GetReader(string domainId)
        {
            return new ConfigurationReader(GetDomain(domainId));
        }

        /// <summary>
        /// Gets the reader.
        /// </summary>
        /// <param name="domain">The domain.</param>
        public static ConfigurationReader GetReader(IConfigurationDomain domain)
        {
            return new ConfigurationReader(GetDomain(domain));
        }

        /// <summary>
        /// Gets the reader.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public static ConfigurationReader GetReader(IConfigurationDomain domain, CultureInfo culture)
        {
            return new ConfigurationReader(GetDomain(domain), culture);
        }

        /// <summary>
        /// Gets the reader.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <param name="culture">The culture.</param>
        public static ConfigurationReader GetReader(string domainId, CultureInfo culture)
        {
            return new ConfigurationReader(GetDomain(domainId), culture);
        }

        /// <summary>
        /// Gets a reader of the domain's own values, without the system domain's values.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <param name="culture">The UI culture, or null for the thread's UI culture.</param>
        public static ConfigurationDomainReader GetDomainReader(string domainId, CultureInfo culture)
        {
            return new ConfigurationDomainReader(GetDomain(domainId), culture ?? System.Threading.Thread.CurrentThread.CurrentUICulture);
        }

        /// <summary>
        /// Gets the searcher.
        /// </summary>
        public static ConfigurationSearch GetSearcher()
        {
            return new ConfigurationSearch();
        }

        /// <summary>
        /// Gets the writer.
        /// </summary>
        /// <param name="context">The context.</param>
        public static ConfigurationWriter GetWriter(ExecutionContext context)
        {
            return new ConfigurationWriter(GetDomain(context.CurrentDomain));
        }

        public static ConfigurationDomain GetDomain(IConfigurationDomain domain)
        {
            return GetDomain(domain.DomainId);
        }

        /// <summary>
        /// Gets the domain.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <returns></returns>
        public static ConfigurationDomain GetDomain(string domainId)
        {
            return GetDomain(domainId, true, true);
        }

        /// <summary>
        /// Try to retrieve the domain.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <param name="configurationDomain">The configuration domain.</param>
        /// <returns>Returns true if the domain was found.</returns>
        public static bool TryGetDomain(string domainId, out ConfigurationDomain configurationDomain)
        {
            configurationDomain = GetDomain(domainId, true, false);
            if (configurationDomain == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the domain.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <param name="tryFederated">Specifies whether or not to include federated domains.</param>
        /// <param name="exceptions">Specifies whether we should throw exceptions.</param>
        /// <returns></returns>
        private static ConfigurationDomain GetDomain(string domainId, bool tryFederated, bool exceptions)
        {
            ConfigurationDomain configurationDomain = null;

            if (string.IsNullOrEmpty(domainId))
            {
                if (exceptions)
                {
                    throw new ArgumentNullException("DomainId is empty");
                }

                return null;
            }

            // System domain
            if (domainId == "*")
            {
                return new ConfigurationDomain(new ConfigurationDomainInfo
                {
                    DomainId = "*",
                    DomainName = "System",
                    DomainDescription = "System domain"
                });
            }

            // build configurationDomains out of file scheme
            if (IsFileOrResource(new Uri(ServiceUrl).Scheme))
            {
                return new ConfigurationDomain(new ConfigurationDomainInfo
                {
                    DomainId = domainId,
                    DomainName = "Name of " + domainId,
                    DomainDescription = "Description of " + domainId
                });
            }
            else
            {
                // get configurationDomain info that may be custom defined using database info
                if (DomainList.Count < 1)
                {
                    if (exceptions)
                    {
                        throw new UnknownDomainException(domainId);
                    }

                    return null;
                }
                else
                {
                    foreach (ConfigurationDomain dom in DomainList)
                    {
                        if (domainId == dom.DomainId)
                        {
                            configurationDomain = dom;
                            break;
                        }
                    }

                    if (configurationDomain == null)
                    {
                        // search for federated domain
                        if (tryFederated)
                        {
                            ConfigurationReader reader = GetReader("*");
                            string federatedDomainId = null;

                            if (reader.TryGetString("Common.FederatedDomain." + domainId, out federatedDomainId))
                            {
                                configurationDomain = GetDomain(federatedDomainId, false, false);
                            }
                        }

                        if (configurationDomain == null)
                        {
                            if (exceptions)
                            {
                                throw new UnknownDomainException(domainId);
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                }
            }
            return configurationDomain;
        }

        /// <summary>
        /// Gets a list of all configurationDomains.
        /// </summary>
        /// <returns>A list of all configurationDomains.</returns>
        public static List<ConfigurationDomain> ListDomains()
        {
            return DomainList;
        }

        public static void PerformDiagnostics(DiagnosticsResult result)
        {
            DiagnosticStep step = new DiagnosticStep("ConfigurationManager");
            step.Description = "Checking meta service initialization";

            result.Steps.Add(step);

            if (ConfigurationManager.IsInitialized)
            {
                step.Messages.Add("MetaServiceUri=" + ConfigurationManager.MetaServiceUri.ToString());
                step.Succeeded = true;
            }
            else
            {
                step.Messages.Add("MetaServiceUri has not been set");
                result.IsOperational = false;
                result.StatusText = step.Messages[0];
            }

            step = new DiagnosticStep("ConfigurationManager");
            step.Description = "Checking meta service connectivity";

            result.Steps.Add(step);

            // this will throw exceptions if we can't connect to the metaservice
            List<ConfigurationDomain> domains = ConfigurationManager.ListDomains();

            step.Messages.Add("Reading domain count=" + domains.Count);
            step.Succeeded = true;
        }

        public static UserConfigurationSerializer<T> GetUserConfiguration<T>(ExecutionContext context)
        {
            return new UserConfigurationSerializer<T>(context);
        }

        private static void CreateConfigurationFileWatcher()
        {
            var logger = new SysLog("ConfigurationManager", SystemDomain.DomainId);

            // setup datafile for reading
            string applicationDirectory = ApplicationDirectory;

            try
            {
                s_localConfigurationWatcher = new FileSystemWatcher(applicationDirectory);
                s_localConfigurationWatcher.NotifyFilter = NotifyFilters.LastWrite;
                s_localConfigurationWatcher.Changed += (s, e) =>
                {
                    if (e.Name == "local.config" ||
                        (s_metaServiceLocal != null && s_metaServiceLocal.AbsolutePath.EndsWith(e.Name)) ||
                        (s_metaServiceUri != null && s_metaServiceUri.AbsolutePath.EndsWith(e.Name)))
                    {
                        try
                        {
                            if (e.Name == "local.config")
                            {
                                System.Configuration.ConfigurationManager.RefreshSection("appSettings");

                                var settings = XDocument.Load(e.FullPath);
                                var results = from setting in settings.Descendants("add")
                                              select new KeyValuePair<string, string>(setting.Attribute("key").Value, setting.Attribute("value").Value);

                                foreach (var item in results)
                                {
                                    if (item.Key == "MetaServiceUri")
                                    {
                                        MetaServiceUri = CreateMetaServiceUriFromString(item.Value);
                                    }
                                    else if (item.Key == "MetaServiceLocal")
                                    {
                                        MetaServiceLocal = CreateMetaServiceUriFromString(item.Value);
                                    }
                                }
                            }
                        }
                        catch (IOException ex)
                        {
                            logger.ReportError("Failed to read changed file: " + e.FullPath, ex);
                        }
                        catch (NullReferenceException ex)
                        {
                            logger.ReportError("Failed to read changed file: " + e.FullPath, ex);
                        }

                        logger.ReportInformation("Resetting configuration due to change in " + e.Name);
                        ConfigurationManager.Reset();
                    }
                };

                s_localConfigurationWatcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                logger.ReportError("Failed to setup file watcher for: " + applicationDirectory, ex);
            }
        }
    }
}
