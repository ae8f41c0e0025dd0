using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;

namespace PRIVITIA.Welfare.Common.Configuration
{
    internal class ConfigurationRoot : ConfigurationRootBase
    {
        public ConfigurationRoot(ConfigurationDomain domain, CultureInfo uICulture)
            : base(domain, uICulture)
        {

        }
                

        public Dictionary<string, ConfigurationItem> GetKeyLookupTable(string key)
        {

            Dictionary<string, ConfigurationItem> keyLookup;

            try
            {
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



            var configurationValues = ReadValues(cacheKey, ConfigurationManager.MetaServiceUri);

            FillValues(configurationValues, keyLookup);

            if (ConfigurationManager.HasLocalSettings)
            {
                configurationValues = ReadValues(cacheKey, ConfigurationManager.MetaServiceLocal);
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
                var assembly = Assembly.Load(uri.Host);
                var stream = assembly.GetManifestResourceStream(uri.LocalPath.Substring(1));
                using (stream)
                {
                    arrValues = ReadFileScheme(stream);
                }
            }
            else
            {
                arrValues = ReadServiceScheme(cacheKey);
            }
            return arrValues;
        }


        private ConfigurationValue[] ReadServiceScheme(string cacheKey)
        {

            ProviderWS proxy = new ProviderWS();

            GetConfigurationRequest request = new GetConfigurationRequest();
            request.Domain = m_domain.DomainId;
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
