/*
 * Pings a remote service once so it is already running before real calls arrive. Ping builds a
 * client through CreateClient, calls Ping on it and closes WCF channels afterwards. CreateClient
 * returns either a REST ping client or a WCF channel, depending on the System_UseRestIpService
 * feature. Failures become CommonException or go through ErrorHandler.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
	/// <summary>
	/// Activates a webservice, so that the first call doesn't have to construct the object
	/// </summary>
	public class Pinger
	{
		public void Ping(Uri baseUri)
		{
			var client = CreateClient(baseUri.ToString());

            if (client == null)
            {
                throw new CommonException("Ping failed: client can't be null.");
            }
            
			// close client only if we do not use REST
			try
			{
				client.Channel.Ping();
				// The flag is read again here rather than kept from CreateClient; the channel is
				// closed only when the flag is off, that is, for a WCF channel.
				if (!FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
					((ICommunicationObject)client.Channel).Close();
			}
			catch (FaultException faultEx)
			{
				if (!FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
					((ICommunicationObject)client.Channel).Close();
				throw new CommonException("Ping failed", faultEx);
			}
			catch (Exception ex)
			{
				// When the client is not an ICommunicationObject, the as cast yields null, and
				// ErrorHandler receives null.
				throw ErrorHandler.CreateFromSystemException(client as ICommunicationObject, "Ping", "Ping failed", (ExecutionContext)null, ex);
			}
		}

		private static IWcfClient<IPing> CreateClient(string address)
		{
			if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
			{
				var localAddress = address;
				// for REST usage, strip off a leading WCF path if it exists
				var identityProviderIndex = localAddress.IndexOf("V1/IdentityProvider.svc", StringComparison.InvariantCultureIgnoreCase);
				if (identityProviderIndex >= 0)
				{
					localAddress = localAddress.Substring(0, identityProviderIndex);
				}

				// Cuts at the first case-insensitive "Ping" anywhere in the remaining address, so
				// a host or path segment containing that text is cut there as well.
				var pingIndex = localAddress.IndexOf("Ping", StringComparison.InvariantCultureIgnoreCase);
				if (pingIndex >= 0)
				{
					localAddress = localAddress.Substring(0, pingIndex);
				}

				if (!localAddress.EndsWith("/"))
				{
					localAddress += "/";
				}

				return new RestPingService(new Uri(localAddress));	
			}

			var uri = new Uri(address);
            // Plain http picks BasicHttpBinding and every other scheme BasicHttpsBinding; these
            // are text bindings, unlike the binary ones in IdentityFactory.
            var factory = new System.ServiceModel.ChannelFactory<IPing>(uri.Scheme == Uri.UriSchemeHttp ? (Binding)new BasicHttpBinding() : new BasicHttpsBinding());
			var pingAddress = uri + "/Ping";
			return new WcfClient<IPing>(factory.CreateChannel(new EndpointAddress(pingAddress)));
		}
	}
}
