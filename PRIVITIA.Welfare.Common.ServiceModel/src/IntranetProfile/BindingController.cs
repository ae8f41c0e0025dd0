/*
 * Raises a WCF binding's limits so that large messages can pass. IncreaseQuotas copies the binding
 * into a CustomBinding and finds its reader quotas and transport element through a BindingContext.
 * It raises both to their maximums and returns the copy, which callers must use in place of the
 * binding they passed in. IncreaseTimeout copies the binding in the same way and sets the send and
 * receive timeouts to their maximum.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace PRIVITIA.Welfare.Common.ServiceModel.IntranetProfile
{
	public static class BindingController
	{
		/// <summary>
		/// Marked obsolete as an error, so any call to it fails to compile; it raised the timeouts
		/// and the quotas together.
		/// </summary>
		[Obsolete("Use 'IncreaseQuotas' instead, that method will not change 'ReceiveTimeout' and 'SendTimeout'. If you need a higher timeout for a specific scenario, it should be handled outside common code.", true)]
		public static System.ServiceModel.Channels.Binding IncreaseBindingQuotas(System.ServiceModel.Channels.Binding binding)
		{
			return IncreaseQuotas(IncreaseTimeout(binding));
		}

		public static System.ServiceModel.Channels.Binding IncreaseQuotas(System.ServiceModel.Channels.Binding binding)
		{
			System.ServiceModel.Channels.CustomBinding customBinding = new System.ServiceModel.Channels.CustomBinding(binding);

			// GetInnerProperty asks the binding elements in turn, so it returns the reader quotas
			// of the message encoding element, or null when no element offers any.
			System.ServiceModel.Channels.BindingContext context = new System.ServiceModel.Channels.BindingContext(customBinding,
				new System.ServiceModel.Channels.BindingParameterCollection());

			System.Xml.XmlDictionaryReaderQuotas readerQuotas = context.GetInnerProperty<System.Xml.XmlDictionaryReaderQuotas>();

			if (readerQuotas != null)
			{
				readerQuotas.MaxArrayLength = int.MaxValue;
				readerQuotas.MaxBytesPerRead = int.MaxValue;
				readerQuotas.MaxDepth = int.MaxValue;
				readerQuotas.MaxNameTableCharCount = int.MaxValue;
				readerQuotas.MaxStringContentLength = int.MaxValue;
			}

			// A binding without a transport element skips the message and buffer size changes.
			System.ServiceModel.Channels.TransportBindingElement transport = context.RemainingBindingElements.Find<System.ServiceModel.Channels.TransportBindingElement>();

			if (transport != null)
			{
				HandleTransportMessageAndBufferSize(transport);
			}

			return customBinding;
		}

		public static System.ServiceModel.Channels.Binding IncreaseTimeout(System.ServiceModel.Channels.Binding binding)
		{
			System.ServiceModel.Channels.CustomBinding customBinding = new System.ServiceModel.Channels.CustomBinding(binding);

			customBinding.ReceiveTimeout = TimeSpan.MaxValue;
			customBinding.SendTimeout = TimeSpan.MaxValue;

			return customBinding;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502",
			Justification = "Too many cyclomatic returns points.")]
		[SuppressMessage("Microsoft.Maintainability", "CA1504",
			Justification = "No meaningful event names")]
		private static void HandleTransportMessageAndBufferSize(System.ServiceModel.Channels.TransportBindingElement transport)
		{
			{
				System.ServiceModel.Channels.HttpTransportBindingElement e = transport as System.ServiceModel.Channels.HttpTransportBindingElement;

				if (e != null)
				{
					// Streamed input is not held whole in memory, so the received size can reach
					// long.MaxValue. Buffered modes stop at int.MaxValue because in those modes
					// WCF requires MaxReceivedMessageSize to equal the int-typed MaxBufferSize.
					if (e.TransferMode == System.ServiceModel.TransferMode.Streamed || e.TransferMode == System.ServiceModel.TransferMode.StreamedRequest)
					{
						e.MaxReceivedMessageSize = long.MaxValue;
					}
					else
					{
						e.MaxReceivedMessageSize = int.MaxValue;
					}

					// Set in every mode; with streamed input it limits only the buffered headers.
					e.MaxBufferSize = int.MaxValue;
					return;
				}
			}

			{
				System.ServiceModel.Channels.ConnectionOrientedTransportBindingElement e = transport as System.ServiceModel.Channels.ConnectionOrientedTransportBindingElement;

				if (e != null)
				{
					if (e.TransferMode == System.ServiceModel.TransferMode.Streamed || e.TransferMode == System.ServiceModel.TransferMode.StreamedRequest)
					{
						e.MaxReceivedMessageSize = long.MaxValue;
					}
					else
					{
						e.MaxReceivedMessageSize = int.MaxValue;
					}

					e.MaxBufferSize = int.MaxValue;
					return;
				}
			}

			{
				System.ServiceModel.Channels.MsmqTransportBindingElement e = transport as System.ServiceModel.Channels.MsmqTransportBindingElement;

				if (e != null)
				{
					// This element has no transfer mode or buffer size setting, so only the
					// received size is raised.
					e.MaxReceivedMessageSize = long.MaxValue;
					return;
				}
			}

			transport.MaxReceivedMessageSize = int.MaxValue;
		}
	}
}
