/*
 * Wraps four meta-service administration calls. Each method builds a request from its arguments
 * and sends it through a new AdministrationWS client made from the stored execution context. It
 * then passes the response to Done, which resets ConfigurationManager and returns the service's
 * result.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using CreateDomainRequest = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.CreateDomainRequest;
using DeleteDomainRequest = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.DeleteDomainRequest;
using RenameDomainRequest = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.RenameDomainRequest;
using RenameDomainIdRequest = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.RenameDomainIdRequest;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Creates, deletes and renames configuration domains through the meta service. After a change the
	/// cached domain list is reset, so the next look-up sees the change.
	/// </summary>
	public class DomainManager
	{
		/// <summary>
		/// Supplies the settings for every proxy this manager creates.
		/// </summary>
		private ExecutionContext _executionContext;

		public DomainManager(ExecutionContext executionContext)
		{
			_executionContext = executionContext;
		}

		public MetaServiceResult CreateDomain(string domainId, string domainName, string domainDescription, string cssDomain, string defaultCulture)
		{
			// A fresh proxy is created for each call; cssDomain is sent as TssDomainId.
			return Done(AdministrationProxy.Create(_executionContext).CreateDomain(new CreateDomainRequest()
			{
				DomainId = domainId,
				DomainName = domainName,
				DomainDescription = domainDescription,
				TssDomainId = cssDomain,
				DefaultCulture = defaultCulture
			}));
		}

		public MetaServiceResult DeleteDomain(string domainId)
		{
			return Done(AdministrationProxy.Create(_executionContext).DeleteDomain(new DeleteDomainRequest() { DomainId = domainId }));
		}

		public MetaServiceResult RenameDomain(string domainId, string domainName, string domainDescription, string cssDomain)
		{
			return Done(AdministrationProxy.Create(_executionContext).RenameDomain(new RenameDomainRequest()
			{
				DomainId = domainId,
				DomainName = domainName,
				DomainDescription = domainDescription,
				TssDomainId = cssDomain
			}));
		}

		/// <summary>
		/// Changes the identifier itself, while RenameDomain keeps the id and changes the name,
		/// description and TssDomainId value.
		/// </summary>
		public MetaServiceResult RenameDomainId(string oldDomainId, string newDomainId)
		{
			return Done(AdministrationProxy.Create(_executionContext).RenameDomainId(new RenameDomainIdRequest() { OldDomainId = oldDomainId, NewDomainId = newDomainId }));
		}

		private static MetaServiceResult Done(StatusResponse response)
		{
			// The reset runs for every response, failed or not, before the result is returned.
			ConfigurationManager.Reset();
			return response.MetaServiceResult;
		}
	}
}
