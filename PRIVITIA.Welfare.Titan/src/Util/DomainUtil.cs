/*
 * Maps a TSS domain id to the meta domain whose PCC.Ciceron.SecurityDomain setting equals it.
 * Before the lookup, the configuration manager is pointed at the given meta service URI if it is
 * uninitialized or set to a different URI.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Titan.Util
{
	public class DomainUtil
	{
		public string LookupMetaDomainId(string metaserviceUriStr, string tssDomainId)
		{
			DebugBreaker.LaunchDebuggerForDebugBuilds();
			var metaserviceUri = new Uri(metaserviceUriStr);
			if (!ConfigurationManager.IsInitialized || !ConfigurationManager.MetaServiceUri.Equals(metaserviceUri))
			{
				ConfigurationManager.MetaServiceUri = metaserviceUri;
			}
		
			string securityDomain = null;
			foreach (var domain in ConfigurationManager.ListDomains())
			{
				// The first matching domain wins; when none matches, the input id is returned
				// unchanged.
				if (domain.GetReader().TryGetString("PCC.Ciceron.SecurityDomain", out securityDomain) && tssDomainId == securityDomain)
				{
					return domain.DomainId;
				}
			}

			// return the domain the user tried to access
			return tssDomainId;
		}
	}
}
