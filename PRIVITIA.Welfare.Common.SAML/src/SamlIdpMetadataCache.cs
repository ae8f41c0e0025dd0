/*
 * Keeps parsed identity-provider metadata documents in a shared cache, keyed by metadata URI, for
 * 24 hours. Entries can be cleared one URI at a time or across every domain's known profiles.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.MemoryCache.Client;

namespace PRIVITIA.Welfare.Common.SAML
{
	public static class SamlIdpMetadataCache
	{
		static SamlIdpMetadataCache()
		{
			// The cache is created once for the system domain, so all domains share its entries,
			// and two profiles that point at the same URI share one document.
			Cache = new CacheWrap(ConfigurationManager.SystemDomain.DomainId, true);
		}

		private static readonly ICache2 Cache;

		public static void AddIdpEntityDescriptorToCache(string uri, XmlDocument doc)
		{
			Cache.Set(uri, doc, new TimeSpan(24, 0, 0));
		}

		public static XmlDocument FindCachedIdpEntityDescriptor(string uri)
		{
			// A missing entry, or one that is not an XmlDocument, yields null, which makes the
			// caller read the metadata again.
			return Cache.Get(uri) as XmlDocument;
		}

		public static void ResetConfiguration(string uri)
		{
			if (!string.IsNullOrEmpty(uri))
				Cache.Delete(uri);
		}

		public static void ResetAllConfiguration()
		{
			foreach (ConfigurationDomain metadomain in ConfigurationManager.ListDomains())
			{
				// Only these four fixed profile names are cleared; a profile with any other name
				// keeps its cached metadata until it expires.
				var profileNames = new List<string> { "Actor_Professional", "Actor_Relative", "Actor_Client", "Dummy" };
				foreach (var profileName in profileNames)
				{
					// A profile that is not allowed or not defined for a domain throws
					// SecurityException, which is ignored so the remaining profiles and domains
					// are still cleared.
					try
					{
						SamlIdpMetadataConfig spetialConfig = SamlIdpMetadataConfig.Create(metadomain.DomainId, profileName);
						if (!string.IsNullOrEmpty(spetialConfig?.IdpMetadataUri))
						{
							ResetConfiguration(spetialConfig.IdpMetadataUri);
						}
					}
					catch (System.Security.SecurityException)
					{
					}
				}
			}
		}
	}
}
