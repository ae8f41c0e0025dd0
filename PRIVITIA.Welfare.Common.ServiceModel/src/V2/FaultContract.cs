/*
 * V2 fault detail contract, like the V1 one but with a string correlation id. Write encodes a SOAP
 * receiver fault carrying this detail straight into a stream, choosing the encoder and SOAP
 * version from the request's content type.
 */
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
namespace PRIVITIA.Welfare.Common.ServiceModel.V2
{
	[DataContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V2", Name = "FaultContract")]
	public class FaultContract
	{
		private int m_errorId;
		private string m_errorMessage;
		private string m_correlationId;
		/// <summary>
		/// The defaults are error id -1, an empty message and an empty correlation id.
		/// </summary>
		public FaultContract() : this(-1, string.Empty, string.Empty)
		{
		}
		public FaultContract(int errorId, string errorMessage, string correlationId)
		{
			this.m_errorId = errorId;
			this.m_errorMessage = errorMessage;
			this.m_correlationId = correlationId;
		}
		/// <summary>
		/// Sets the correlation id to an empty string rather than null.
		/// </summary>
		public FaultContract(int errorId, string errorMessage)
		{
			m_errorId = errorId;
			m_errorMessage = errorMessage;
			m_correlationId = string.Empty;
		}
		#region properties
		[DataMemberAttribute(IsRequired = true, Name = "ErrorId", Order = 1)]
		public int ErrorId
		{
			get
			{
				return m_errorId;
			}
			set
			{
				m_errorId = value;
			}
		}
		[DataMemberAttribute(IsRequired = true, Name = "ErrorMessage", Order = 2)]
		public string ErrorMessage
		{
			get
			{
				return m_errorMessage;
			}
			set
			{
				m_errorMessage = value;
			}
		}
		[DataMemberAttribute(IsRequired = true, Name = "CorrelationId", Order = 3)]
		public string CorrelationId
		{
			get
			{
				return m_correlationId;
			}
			set
			{
				m_correlationId = value;
			}
		}
		#endregion
		/// <summary>
		/// Writes nothing when contentType is null. Matching is by prefix: 'text/xml' gives text
		/// SOAP 1.1, 'application/soap+msbin1' gives binary SOAP 1.2, and 'application/soap+xml'
		/// gives text SOAP 1.2. Any other type throws. For example, 'text/xml; charset=utf-8' takes
		/// the first branch.
		/// </summary>
		public static void Write(string contentType, FaultContract fault, Stream stream)
		{
			if (contentType == null)
			{
				return;
			}
			MessageEncodingBindingElement messageEncodingBindingElement;
			MessageVersion messageVersion;
			if (contentType.StartsWith("text/xml"))
			{
				messageEncodingBindingElement = new TextMessageEncodingBindingElement();
				messageEncodingBindingElement.MessageVersion = (messageVersion = MessageVersion.Soap11);
			}
			else if (contentType.StartsWith("application/soap+msbin1"))
			{
				messageEncodingBindingElement = new BinaryMessageEncodingBindingElement();
				messageEncodingBindingElement.MessageVersion = (messageVersion = MessageVersion.Soap12);
			}
			else
			{
				if (!contentType.StartsWith("application/soap+xml"))
				{
					throw new System.Exception("Unknown content type [" + contentType + "] in request.");
				}
				messageEncodingBindingElement = new TextMessageEncodingBindingElement();
				messageEncodingBindingElement.MessageVersion = (messageVersion = MessageVersion.Soap12);
			}
			// Builds a receiver fault whose reason is ErrorMessage and whose detail is this
			// contract, with no action set.
			Message message = Message.CreateMessage(messageVersion, FaultCodeFactory.CreateReceiverFaultCode(), fault.ErrorMessage, fault, null);
			// The encoder is built from the chosen binding element for this one write.
			messageEncodingBindingElement.CreateMessageEncoderFactory().Encoder.WriteMessage(message, stream);
		}
	}
}
