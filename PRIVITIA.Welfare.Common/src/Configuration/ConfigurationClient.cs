using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Services.Protocols;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents.REST;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.Configuration
{
	/// <summary>
	/// Class with methods to retrieve data from a meta-service: list domains, read configuration data...
	/// </summary>
	internal static class ConfigurationClient
	{
		#region Methods

		/// <summary>
		/// Method that indicates if the specified value uses one of the valid values that reads its configuration from resource or file (file or res)
		/// </summary>
		/// <param name="value">value to check</param>
		/// <returns>true or false</returns>
		internal static bool IsFileOrResource(string value)
		{
			return (value == "file" || value == "res");
		}
		
		/// <summary>
		/// Initialization of the proxies of the web-service provider
		/// </summary>
		/// <param name="clientProxy">Proxy that is being used to query the web-service provider</param>
		/// <param name="metaServiceUri">Url of the meta-service</param>
		internal static void InitializeClientProxy(HttpWebClientProtocol clientProxy, Uri metaServiceUri)
		{
			int pos = clientProxy.Url.LastIndexOf('/');
			clientProxy.Url = metaServiceUri + clientProxy.Url.Substring(pos);
			clientProxy.Timeout = 420000;
		}

		/// <summary>
		/// Initialization of the proxies of the web-service provider
		/// </summary>
		/// <param name="clientProxy">Proxy that is being used to query the web-service provider</param>
		/// <param name="executionContext">Options that are being used to create the ConfigurationManager</param>
		/// <param name="metaServiceUri">Url of the meta-service</param>
		internal static void InitializeClientProxy(HttpWebClientProtocol clientProxy, IExecutionContext executionContext, Uri metaServiceUri)
		{
			InitializeClientProxy(clientProxy, metaServiceUri);
			string token;
			if (executionContext.Properties.TryGetValue("MetaUserToken", out token))
				clientProxy.Url += "?UserToken=" + HttpUtility.UrlEncode(token);
		}

		internal static IWcfClient<Contracts.MetaService.V1.IProviderWs> CreateProviderWsV1(Uri serviceUrl)
		{
			return new WcfClient<Contracts.MetaService.V1.IProviderWs>(new ProviderWSRestProxy(new Uri(serviceUrl.ToString())));
		}

		internal static IWcfClient<Contracts.MetaService.V3.IProviderWs> CreateProviderWsV3(Uri serviceUrl)
		{
			return new WcfClient<Contracts.MetaService.V3.IProviderWs>(new ProviderWSRestProxy(new Uri(serviceUrl.ToString())));
		}

		internal static IEnumerable<T> ReadValuesFromFile<T>(Uri uri, ConfigurationFileReader<T>.CreateValue createValue) where T : IConfigurationFileValue
		{
			IEnumerable<T> values;
			if (uri.Scheme == "file")
			{
				if(uri.AbsoluteUri == "file://dev/null")
				{
					return Enumerable.Empty<T>();
				}

				using(FileStream stream = new FileStream(uri.LocalPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				{
					ConfigurationFileReader<T> reader = new ConfigurationFileReader<T>();
					values = reader.Read(stream, createValue);
				}
			}
			else if (uri.Scheme == "res")
			{
				using (Stream stream = Assembly.Load(uri.Host).GetManifestResourceStream(uri.LocalPath.Substring(1)))
				{
					ConfigurationFileReader<T> reader = new ConfigurationFileReader<T>();
					values = reader.Read(stream, createValue);
				}
			}
			else
			{
				throw new ArgumentException("unsupported file scheme: " + uri.Scheme);
			}
			return values;
		}

		/// <summary>
		/// Reads the domains that are defined in the passed meta-service.
		/// </summary>
		/// <param name="apiVersion">API version of the derived meta-service (V1 or V5 supported)</param>
		/// <param name="serviceUrl">URL where the meta-service is located</param>
		/// <returns>A list of domains that were read from the meta-service</returns>
		internal static List<ConfigurationDomain> ReadDomains(int apiVersion, Uri serviceUrl)
		{
			return apiVersion <= 4 
				? ReadDomainsV1(serviceUrl)
				: ReadDomainsV5(serviceUrl);
		}

		internal static int ReadInt(Uri serviceUrl, string key)
		{
			string stringValue = IsFileOrResource(serviceUrl.Scheme)
				? Enumerable.FirstOrDefault(
					ReadValuesFromFile<ConfigurationRootBase.Value>(serviceUrl, ConfigurationRootBase.CreateValue),
					v => string.Equals(v.Key, key, StringComparison.InvariantCultureIgnoreCase))?.ValueStr
				: ReadIntV3(serviceUrl, key);
			int result;
			return Int32.TryParse(stringValue ?? "0", out result) ? result : 0;
		}

		/// <summary>
		/// Determines the service API version of the passed meta-service URL.
		/// 1. Reads the version from application config
		/// 2. Reads the version from the meta-service using the key Common.Services.MetaService.ApiVersion
		/// 3. If not found, defaults to V3. Versions below V3 are rejected.
		/// </summary>
		internal static int ReadApiVersion(Uri metaServiceUri)
		{
			string apiVersionConfiguration = System.Configuration.ConfigurationManager.AppSettings["MetaServiceApiVersion"];
			int apiVersion;
			if (string.IsNullOrEmpty(apiVersionConfiguration) || !Int32.TryParse(apiVersionConfiguration, out apiVersion))
			{
				apiVersion = ReadInt(metaServiceUri, "Common.Services.MetaService.ApiVersion");
			}

			if (apiVersion > 0 && apiVersion < 3)
			{
				throw new ApplicationException(
					$"Invalid ApiVersion {apiVersion} in MetaService. Requires at least V3");
			}

			return apiVersion == 0 ? 3 : apiVersion;
		}

		#endregion Methods

		#region Internal methods

		/// <summary>
		/// Converts Version 3 info to Version 1
		/// </summary>
		/// <param name="infoV3">V3 data</param>
		/// <returns>V1 ConfigurationDomainInfo</returns>
		private static ConfigurationDomainInfo Map(Contracts.MetaService.V3.ConfigurationDomainInfo infoV3)
		{
			return new ConfigurationDomainInfo
			{
				CSSDomain = infoV3.CssDomain,
				DomainDescription = infoV3.DomainDescription,
				DomainId = infoV3.DomainId,
				DomainName = infoV3.DomainName
			};
		}

		private static List<ConfigurationDomain> ReadDomainsV1(Uri serviceUrl)
		{
			using (var wcfClient = CreateProviderWsV1(serviceUrl))
			{
				ListDomainsRequest request = new ListDomainsRequest
				{
					Domain = string.Empty
				};
				var response = wcfClient.Channel.ListDomains(request);
				return response.Domains.Select(info => new ConfigurationDomain(info)).ToList();
			}
		}

		private static List<ConfigurationDomain> ReadDomainsV5(Uri serviceUrl)
		{
			using (var wcfClient = CreateProviderWsV3(serviceUrl))
			{
				Contracts.MetaService.V3.ListDomainsRequest request = new Contracts.MetaService.V3.ListDomainsRequest
				{
					Domain = "*"
				};
				var response = wcfClient.Channel.ListDomains(request);
				return response.Domains.Select(info => new ConfigurationDomain(Map(info))).ToList();
			}
		}

		private static string ReadIntV3(Uri serviceUri, string key)
		{
			using (var wcfClient = CreateProviderWsV3(serviceUri))
			{
				Contracts.MetaService.V3.GetConfigurationRequest request = new Contracts.MetaService.V3.GetConfigurationRequest
				{
					Domain = "*",
					Key = key,
					UiCulture = Thread.CurrentThread.CurrentUICulture.Name,
					Culture = string.Empty,
					Levels = -1
				};
				var response = wcfClient.Channel.GetConfigurationTiny(request);
				return Enumerable.FirstOrDefault(
					response.ConfigurationValues,
					v => string.Equals(v.Key, key, StringComparison.InvariantCultureIgnoreCase))?.Value;
			}
		}

		#endregion Internal methods
	}
}
