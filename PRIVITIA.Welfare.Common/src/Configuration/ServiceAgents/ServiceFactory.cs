/*
 * Builds WCF client channels for a URI, with binary message encoding over HTTP or HTTPS.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;


namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents {
	internal static class ServiceFactory {
		internal static T CreateChannel<T>(Uri uri) {
			ChannelFactory<T> factory = new ChannelFactory<T>(CreateBinding(uri.Scheme));
			return factory.CreateChannel(new EndpointAddress(uri));
		}

		/// <summary>
		/// Any scheme other than "https", compared case-insensitively, gets plain HTTP. Both
		/// transports accept messages up to int.MaxValue bytes and use five-minute send and receive
		/// timeouts.
		/// </summary>
		internal static Binding CreateBinding(string uriScheme) {
			CustomBinding customBinding = new CustomBinding {
				ReceiveTimeout = new TimeSpan(0, 5, 0),
				SendTimeout = new TimeSpan(0, 5, 0),
				Elements = { new BinaryMessageEncodingBindingElement() }
			};
			BindingElementCollection bindingElements = customBinding.Elements;
			// The transport is added after the encoder because WCF requires the transport element
			// to be last in a custom binding.
			if (!uriScheme.Equals("https", StringComparison.InvariantCultureIgnoreCase)) {
				bindingElements.Add(new HttpTransportBindingElement { MaxReceivedMessageSize = int.MaxValue });
			} else {
				bindingElements.Add(new HttpsTransportBindingElement { MaxReceivedMessageSize = int.MaxValue });
			}
			return customBinding;
		}
	}
}
