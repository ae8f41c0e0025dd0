/*
 * Builds a WCF custom binding that sends messages in binary encoding over HTTPS.
 */
using System;
using System.ServiceModel.Channels;
namespace PRIVITIA.Welfare.Common.ServiceModel
{
	public class BasicHttpsBinaryBinding : CustomBinding
	{
		public BasicHttpsBinaryBinding()
		{
			Elements.Add(new BinaryMessageEncodingBindingElement());
			HttpsTransportBindingElement httpsTransportBindingElement = new HttpsTransportBindingElement();
			// Raises the transport's default 64 KB receive limit to Int32.MaxValue bytes.
			httpsTransportBindingElement.MaxReceivedMessageSize = Int32.MaxValue;
			// The transport is added last because WCF requires the transport element at the bottom
			// of the stack.
			Elements.Add(httpsTransportBindingElement);
		}
	}
}
