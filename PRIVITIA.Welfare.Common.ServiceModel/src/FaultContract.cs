/*
 * WCF data contract for V1 SOAP fault details. It holds an error id, a message and a correlation
 * Guid, serialized in that order.
 */
using System;
using System.Runtime.Serialization;
namespace PRIVITIA.Welfare.Common.ServiceModel
{
	[DataContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1", Name = "FaultContract")]
	public class FaultContract
	{
		private int m_errorId;
		private string m_errorMessage;
		private Guid m_correlationId;
		/// <summary>
		/// The parameterless form gives error id -1, an empty message and Guid.Empty.
		/// </summary>
		public FaultContract() : this(-1, string.Empty, Guid.Empty)
		{
		}
		public FaultContract(int errorId, string errorMessage, Guid correlationId)
		{
			this.m_errorId = errorId;
			this.m_errorMessage = errorMessage;
			this.m_correlationId = correlationId;
		}
		/// <summary>
		/// IsRequired makes deserialization fail when any of these three elements is absent.
		/// </summary>
		[DataMember(IsRequired = true, Name = "ErrorId", Order = 1)]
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
		[DataMember(IsRequired = true, Name = "ErrorMessage", Order = 2)]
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
		[DataMember(IsRequired = true, Name = "CorrelationId", Order = 3)]
		public Guid CorrelationId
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
	}
}
