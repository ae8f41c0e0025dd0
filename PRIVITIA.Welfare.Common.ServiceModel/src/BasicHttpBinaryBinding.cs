/*
 * Builds a WCF custom binding that sends messages in binary encoding over plain HTTP.
 */
using System;
using System.ServiceModel.Channels;
namespace PRIVITIA.Welfare.Common.ServiceModel
{
	public class BasicHttpBinaryBinding : CustomBinding
	{
		public BasicHttpBinaryBinding()
		{
			Elements.Add(new BinaryMessageEncodingBindingElement());
			HttpTransportBindingElement httpTransportBindingElement = new HttpTransportBindingElement();
			// Raises the transport's default 64 KB receive limit to Int32.MaxValue bytes.
			httpTransportBindingElement.MaxReceivedMessageSize = Int32.MaxValue;
			// The transport is added last because WCF requires the transport element at the bottom
			// of the stack.
			Elements.Add(httpTransportBindingElement);
		}
	}
}
