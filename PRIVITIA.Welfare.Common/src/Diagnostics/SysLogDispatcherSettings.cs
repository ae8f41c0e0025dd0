using System;
using System.Configuration;
using System.Web;
using System.Reflection;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    class SysLogDispatcherSettings
    {
        private string m_sysLogServiceUri = null;
        private string m_sysLogAdminServiceUri = null;
        /// <summary>
        /// In the dispatcher base, CacheSize is the queue length at which Add wakes the dispatch
        /// thread, ProcessInterval (milliseconds) is its wait timeout, and MaxItemsForRetry is
        /// passed to Send.
        /// </summary>
        private int m_cacheSize = 50;
        private int m_maxItemsForRetry = 100;
        private int m_processInterval = 1000;  // msecs

        public SysLogDispatcherSettings()
        {
            // Try to get URLs for logging service from config file
            ReadUriSettingsFromLocalConfig();
            // This call must follow the local read: it only fills URIs that are still empty, so
            // values from appSettings take precedence.
            ReadUriSettingsFromMetaService();           
            ReadOtherSettingsFromMetaService();
        }

        private void ReadUriSettingsFromLocalConfig()
        {
            string sysLogUri = System.Configuration.ConfigurationManager.AppSettings["SysLogServiceUri"];
            if (!String.IsNullOrEmpty(sysLogUri))
            {
                SysLogServiceUri = sysLogUri;
            }

            string sysLogAdminServiceUri = System.Configuration.ConfigurationManager.AppSettings["SysLogAdminServiceUri"];
            if (!String.IsNullOrEmpty(sysLogAdminServiceUri))
            {
                SysLogAdminServiceUri = sysLogAdminServiceUri;
            }
        }

        private void ReadUriSettingsFromMetaService()
        {
            SysLogServerConfiguration serverConfiguration = new SysLogConfigurationReader().ReadSysLogServerConfigurationEntries();
            if (String.IsNullOrEmpty(m_sysLogServiceUri) && !String.IsNullOrEmpty(serverConfiguration.SysLogServiceUri))
            {
                SysLogServiceUri = serverConfiguration.SysLogServiceUri;
            }

            // The field is tested, not the property, because the property would return the service
            // URI when unset and block this fill.
            if (String.IsNullOrEmpty(m_sysLogAdminServiceUri) && !String.IsNullOrEmpty(serverConfiguration.SysLogAdminServiceUri))
            {
                SysLogAdminServiceUri = serverConfiguration.SysLogAdminServiceUri;
            }
        }

        private void ReadOtherSettingsFromMetaService()
        {
            SysLogConfiguration configuration = new SysLogConfigurationReader().ReadSysLogConfigurationEntries();
            // A zero or negative value keeps the default; for example CacheSize 0 leaves 50.
            if (configuration.CacheSize > 0)
            {
                m_cacheSize = configuration.CacheSize;
            }

            if (configuration.MaxItemsForRetry > 0)
            {
                m_maxItemsForRetry = configuration.MaxItemsForRetry;
            }

            if (configuration.ProcessInterval > 0)
            {
                m_processInterval = configuration.ProcessInterval;
            }
        }

        /// <summary>
        /// No range check is applied; SaveQueuedItems uses CacheSize as a List capacity, so it must
        /// not be negative.
        /// </summary>
        public int CacheSize
        {
            get { return m_cacheSize; }
            set { m_cacheSize = value; }
        }

        public int MaxItemsForRetry
        {
            get { return m_maxItemsForRetry; }
            set { m_maxItemsForRetry = value; }
        }

        public int ProcessInterval
        {
            get { return m_processInterval; }
            set { m_processInterval = value; }
        }

        public string SysLogServiceUri
        {
            get { return m_sysLogServiceUri; }
            set 
            { 
                m_sysLogServiceUri = value;
                // The rewrite runs only through this setter, so both the local and meta-service
                // values pass through it.
                VerifyAbsolutePathScheme(ref m_sysLogServiceUri);
            }
        }

        private void VerifyAbsolutePathScheme(ref string uri)
        {
            // File URIs cannot use foward slashes and contain a ~ to indicate the application root
            // The .NET platform handles this well for file://? URIs when they are passed to things like
            // XmlDocument.Load().  Detect this condition and handle it.
            if (m_sysLogServiceUri.StartsWith("file://") && m_sysLogServiceUri.Contains("~"))
            {
                if (HttpContext.Current != null)
                {
                    uri = "file://" + HttpContext.Current.Server.MapPath(uri.Substring(7));
                }
                else
                {
                    // Use the executing assembly's path, minus the filename.
                    string tildaValue = Assembly.GetExecutingAssembly().Location;
                    // Outside a web request the "~" stands for the directory of the executing
                    // assembly; a backslash is looked for first, then a forward slash.
                    int dirIndex = tildaValue.LastIndexOf('\\');

                    if (dirIndex == -1)
                    {
                        dirIndex = tildaValue.LastIndexOf('/');
                    }

                    // The trailing separator is kept; if neither separator is found, dirIndex is
                    // -1 and the directory part becomes an empty string.
                    tildaValue = tildaValue.Substring(0, dirIndex + 1);

                    int tildaIdx = uri.IndexOf('~');
                    uri = "file://" + tildaValue + uri.Substring(tildaIdx + 2);
                }
            }
        }

        public string SysLogAdminServiceUri
        {
            get 
            {
                // An unset admin URI returns the service URI, already rewritten by its setter; the
                // admin setter itself does no rewriting.
                if (String.IsNullOrEmpty(m_sysLogAdminServiceUri))
                {
                    return SysLogServiceUri;
                }
                else
                {
                    return m_sysLogAdminServiceUri;
                }

            }
            set { m_sysLogAdminServiceUri = value; }
        }
    }
}
