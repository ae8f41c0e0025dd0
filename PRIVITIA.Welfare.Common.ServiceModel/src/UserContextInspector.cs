/*
 * WCF dispatch inspector that builds the call's ExecutionContext from an optional UserContext SOAP
 * header and does nothing when that header is absent. The domain can be overridden by the
 * privitia_wsb_agentsubject HTTP header and is checked against the header's own domain. The
 * principal comes from a resolved artifact, or from a trusted identity with roles from the
 * supplied callback, or is anonymous. The context is then installed on the thread, the operation
 * and ExecutionContextLocator.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using PRIVITIA.Welfare.Common.ServiceModel.V1;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;
namespace PRIVITIA.Welfare.Common.ServiceModel
{
	internal class UserContextInspector : System.ServiceModel.Dispatcher.IDispatchMessageInspector
	{
		/// <summary>
		/// Called with the domain, the federated identity and the header's TrustedActor to get role
		/// names. It is used only in the trusted-identity branch.
		/// </summary>
		private System.Func<IConfigurationDomain, System.Security.Principal.IIdentity, string, IEnumerable<string>> _getRolesCallback;
		public UserContextInspector(System.Func<IConfigurationDomain, System.Security.Principal.IIdentity, string, IEnumerable<string>> getRolesCallback)
		{
			_getRolesCallback = getRolesCallback;
		}
		public object AfterReceiveRequest(ref System.ServiceModel.Channels.Message request, System.ServiceModel.IClientChannel channel, System.ServiceModel.InstanceContext instanceContext)
		{
			int userContextHeaderIndex = request.Headers.FindHeader("UserContext", "urn:PRIVITIA.Welfare.Common.ServiceModel.V1");
			if (userContextHeaderIndex == -1)
			{
				// Requests without the header continue with no context set by this inspector.
				return null;
			}
			PRIVITIA.Welfare.Common.ServiceModel.V1.UserContextData header = request.Headers.GetHeader<PRIVITIA.Welfare.Common.ServiceModel.V1.UserContextData>(userContextHeaderIndex);
			if (header == null)
			{
				return null;
			}
			// Marking the header as understood stops WCF from faulting when the sender flagged it
			// mustUnderstand.
			request.Headers.UnderstoodHeaders.Add(request.Headers[userContextHeaderIndex]);
			var explicitDomainId = string.Empty;
			// The header's original domain is kept before any override, for the consistency check
			// below.
			var messageDomainId = header.DomainId;
			var httpRequestProperty = OperationContext.Current.IncomingMessageProperties[System.ServiceModel.Channels.HttpRequestMessageProperty.Name] as System.ServiceModel.Channels.HttpRequestMessageProperty;
			if (httpRequestProperty != null)
			{
				// A non-empty privitia_wsb_agentsubject HTTP header replaces the domain taken from
				// the SOAP header.
				explicitDomainId = httpRequestProperty.Headers.Get("privitia_wsb_agentsubject");
				if (!string.IsNullOrEmpty(explicitDomainId))
					header.DomainId = explicitDomainId;
			}
			if (string.IsNullOrEmpty(header.DomainId))
			{
				throw new Exception("urn:PRIVITIA.Welfare.Common.ServiceModel.V1.UserContext, no domain found.");
			}
			if (string.IsNullOrEmpty(header.UICulture))
			{
				throw new Exception("urn:PRIVITIA.Welfare.Common.ServiceModel.V1.UserContext, no UICulture.");
			}
			PRIVITIA.Welfare.Common.Configuration.ConfigurationDomain domain = PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.GetDomain(header.DomainId);
			// When both domains are given, the SOAP domain must equal, case-insensitively, either
			// the resolved domain id or the HTTP value. Example: SOAP 'a' with HTTP 'b' and
			// resolved id 'b' throws; SOAP 'b' passes.
			if(!string.IsNullOrEmpty(explicitDomainId) && !string.IsNullOrEmpty(messageDomainId))
			{
				if(string.Compare(messageDomainId, domain.DomainId, StringComparison.InvariantCultureIgnoreCase) != 0 && string.Compare(messageDomainId, explicitDomainId, StringComparison.InvariantCultureIgnoreCase) != 0)
					throw new Exception("Message Header domain mismatch with domain from subject. The Message header domain is " + messageDomainId + ", subject is " + httpRequestProperty.Headers.Get("privitia_wsb_agentsubject") + ", domain is " + domain.DomainId + ".");
			}
			System.Globalization.CultureInfo defaultCulture = PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.GetDomain(domain.DomainId).DefaultCulture;
			// The UICulture must be a valid culture name; otherwise the CultureInfo constructor
			// throws.
			System.Globalization.CultureInfo uICulture = new System.Globalization.CultureInfo(header.UICulture);
			System.Security.Principal.IPrincipal principal = null;
			Dictionary<string, string> properties = new Dictionary<string, string>();
			// An artifact takes precedence over TrustedIdentity, and when both are empty the
			// principal is anonymous.
			if (!string.IsNullOrEmpty(header.Artifact))
			{
				ArtifactService artifactService = new ArtifactService(domain.DomainId);
				Token token = artifactService.ResolveArtifact(header.Artifact);
				properties = token.Properties;
				// The token's IdentityKey is added under Common.Welfare.IdentityKey only if the
				// token's properties lack that key.
				if (!properties.ContainsKey("Common.Welfare.IdentityKey"))
				{
					properties["Common.Welfare.IdentityKey"] = token.IdentityKey;
				}
				principal = new PRIVITIA.Welfare.Common.ServiceModel.Security.Principal(token);
			}
			else if (!string.IsNullOrEmpty(header.TrustedIdentity))
			{
				PRIVITIA.Welfare.Common.ServiceModel.Security.FederatedIdentity federatedIdentity = new PRIVITIA.Welfare.Common.ServiceModel.Security.FederatedIdentity(header.TrustedIdentity);
				principal = new PRIVITIA.Welfare.Common.ServiceModel.Security.FederatedPrincipal(federatedIdentity, _getRolesCallback(domain, federatedIdentity, header.TrustedActor));
			}
			else
			{
				principal = new PRIVITIA.Welfare.Common.Security.AnonymousPrincipal();
			}
			// ApplicationSessionId and the optional CiceronSecurityRole header are added whichever
			// principal branch ran, and they overwrite existing keys.
			if (!string.IsNullOrEmpty(header.ApplicationSessionId))
			{
				properties["ApplicationSessionId"] = header.ApplicationSessionId;
			}
			int securityRoleHeaderIndex = request.Headers.FindHeader("CiceronSecurityRole", "urn:PRIVITIA.Welfare.Common.ServiceModel.V1");
			if (securityRoleHeaderIndex != -1)
			{
				string securityRole = request.Headers.GetHeader<string>(securityRoleHeaderIndex);
				properties["CiceronSecurityRole"] = securityRole;
			}
			ExecutionContext executionContext = new ExecutionContext(domain, principal, defaultCulture, uICulture, string.Empty, string.Empty, properties);
			CurrentOperation currentOperation = new CurrentOperation(executionContext);
			// The thread culture is the domain's DefaultCulture, while the UI culture comes from
			// the header.
			System.Threading.Thread.CurrentThread.CurrentCulture = defaultCulture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = uICulture;
			OperationContext.Current.Extensions.Add(currentOperation);
			ExecutionContextLocator.ExecutionContext = executionContext;
			return null;
		}
		public void BeforeSendReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
		{
		}
	}
}
