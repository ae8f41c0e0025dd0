/*
 * Resolves the identity portal URI. A non-empty IdentityPortalUri app setting takes precedence.
 * Otherwise the domain's configuration is read under a key built from the current security runtime
 * context, with the bonnie address as the fallback.
 */
using System;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Web.Security
{
	public static class IdentityPortalHelper
    {
        public static Uri GetUri(string domainId)
        {
            // Looks up the domain by its id, then defers to the overload below.
            return GetUri(ConfigurationManager.GetDomain(domainId));
        }

        public static Uri GetUri(IConfigurationDomain domain)
        {
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["IdentityPortalUri"]))
				return new Uri(System.Configuration.ConfigurationManager.AppSettings["IdentityPortalUri"]);

			Uri uri;
            ConfigurationReader reader = ConfigurationManager.GetReader(domain);
            // For example, if the current context formats as Intranet, the key is
            // "Public.Address.idpweb_Intranet".
            string addressKey = "Public.Address.idpweb_" + SecurityRuntimeContext.GetCurrent();
            if (!reader.TryReadUri(addressKey, out uri))
				uri = reader.ReadUri("Public.Address.bonnie");     // bonnie is the old name of the idpweb service
            return uri;
        }
    }
}
