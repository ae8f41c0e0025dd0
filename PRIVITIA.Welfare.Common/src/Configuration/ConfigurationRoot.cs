/*
 * Serves configuration items for one domain and UI culture, loading them in groups by cache key
 * and keeping each group in m_cacheTable. On a miss, ReadConfiguration reads the main source and
 * then, when one is set, the local source. It hands both result arrays to FillValues, which fills
 * a single dictionary. ReadValues picks the source by URI scheme: a file path, a resource embedded
 * in an assembly, or otherwise the meta web service. Clear drops one cached group or resets the
 * whole cache.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;

namespace PRIVITIA.Welfare.Common.Configuration
{
    internal class ConfigurationRoot : ConfigurationRootBase, IConfigurationRoot
    {
        /// <summary>
        /// Source read first for every group; its scheme selects file, resource or web service
        /// reading.
        /// </summary>
        readonly Uri _metaServiceUri;
        /// <summary>
        /// Optional second source; when null, only _metaServiceUri is read.
        /// </summary>
        readonly Uri _metaServiceLocal;

        public ConfigurationRoot(ConfigurationDomain domain, CultureInfo uICulture)
            : this(domain, uICulture, ConfigurationManager.MetaServiceUri, ConfigurationManager.MetaServiceLocal)
        {

        }

        public ConfigurationRoot(IConfigurationDomain domain, CultureInfo uICulture, Uri metaServiceUri, Uri metaServiceLocal)
            : base(domain, uICulture)
        {
            _metaServiceUri = metaServiceUri;
            _metaServiceLocal = metaServiceLocal;
        }

        public bool ContainsKey(string key)
        {
            // Goes through the same load-and-cache path as GetConfigurationItem, so a first call
            // for a group reads its source.
            return GetConfigurationItem(key) != null;
        }

        public ConfigurationItem GetConfigurationItem(string key)
        {
            ConfigurationItem item;
            return GetKeyLookupTable(key).TryGetValue(key, out item) ? item : null;
        }

        /// <summary>
        /// An empty or null filter resets the cache, the root node's items and m_valueCount. Any
        /// other filter removes only the cached group for that filter's cache key, which is
        /// reloaded on its next lookup.
        /// </summary>
        public void Clear(string keyFilter)
        {
            lock (m_cacheTable)
            {
                if (string.IsNullOrEmpty(keyFilter))
                {
                    m_cacheTable.Clear();
                    m_rootNode.Items.Clear();
                    m_valueCount = 0;
                }
                else
                {
                    m_cacheTable.Remove(GetCacheKey(keyFilter));
                }
            }
        }
                

        public Dictionary<string, ConfigurationItem> GetKeyLookupTable(string key)
        {

            Dictionary<string, ConfigurationItem> keyLookup;

            try
            {
                // The read runs while the lock is held, so concurrent misses for the same cache
                // key load it only once; other lookups wait meanwhile.
                Monitor.Enter(m_cacheTable);

                string cacheKey = GetCacheKey(key);
                if (!m_cacheTable.TryGetValue(cacheKey, out keyLookup))
                {
                    keyLookup = ReadConfiguration(cacheKey);
                    m_cacheTable[cacheKey] = keyLookup;
                }
            }
            finally
            {
                Monitor.Exit(m_cacheTable);

            }
            return keyLookup;
        }

        private Dictionary<string, ConfigurationItem> ReadConfiguration(string cacheKey)
        {
            Dictionary<string, ConfigurationItem> keyLookup = new Dictionary<string, ConfigurationItem>();



            var configurationValues = ReadValues(cacheKey, _metaServiceUri);

            FillValues(configurationValues, keyLookup);

            // Both result sets go into the same dictionary, the local one second.
            if (_metaServiceLocal != null)
            {
                configurationValues = ReadValues(cacheKey, _metaServiceLocal);
                FillValues(configurationValues, keyLookup);
            }


            return keyLookup;
        }

        private ConfigurationValue[] ReadValues(string cacheKey, Uri uri)
        {
            ConfigurationValue[] arrValues = null;

            if (uri.Scheme == "file")
            {
                var stream = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read);
                using (stream)
                {
                    arrValues = ReadFileScheme(stream);
                }
            }
            else if (uri.Scheme == "res")
            {
                // For a res URI the host names the assembly to load, and the path minus its
                // leading slash names the manifest resource.
                var assembly = Assembly.Load(uri.Host);
                var stream = assembly.GetManifestResourceStream(uri.LocalPath.Substring(1));
                using (stream)
                {
                    arrValues = ReadFileScheme(stream);
                }
            }
            else
            {
                // Returned unfiltered, since the service request is already scoped to the cache
                // key.
                return ReadServiceScheme(cacheKey);
            }

            // a file holds all values: keep those below the cache key, as the service returns them
            return arrValues.Where(v => ConfigurationRootBulkCache.IsMatchOrPrefix(cacheKey, v.Key)).ToArray();
        }


        private ConfigurationValue[] ReadServiceScheme(string cacheKey)
        {

            ProviderWS proxy = new ProviderWS();

            GetConfigurationRequest request = new GetConfigurationRequest();
            request.Domain = m_domain.DomainId;
            // Asks for everything below the cache key, e.g. cache key "A.B" gives pattern "A.B.*".
            // The request carries the root's UI culture and an empty culture.
            request.Key = cacheKey + ".*";
            request.UiCulture = m_uICulture.Name;
            request.Culture = string.Empty;


            ConfigurationManager.InitializeClientProxy(proxy);
            GetConfigurationResponse response = proxy.GetConfiguration(request);

            return response.ConfigurationValues;

        }
        
        private void SchemaValidationHandler(object target, ValidationEventArgs args)
        {            
        }        
    }
}
