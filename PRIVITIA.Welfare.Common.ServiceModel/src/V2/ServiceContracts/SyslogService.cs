/*
 * Data and message contracts for a syslog service. They cover a filter for querying entries, a log
 * item with key/value context, and the request and response that send a batch of items. The data
 * types are marked both as WCF data contracts and as [Serializable].
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
namespace PRIVITIA.Welfare.Common.ServiceModel.V2.ServiceContracts
{
	[Serializable]
	[DataContract(Namespace = "PRIVITIA.Welfare.Common.ServiceModel.V2.ServiceContracts")]
	public class SysLogFilter
	{
		[DataMember]
		public DateTime StartDateTime { get; set; }
		[DataMember]
		public DateTime EndDateTime { get; set; }
		[DataMember]
		public string HostName { get; set; }
		[DataMember]
		public SysLogLevel? LogLevel { get; set; }
		[DataMember]
		public SysLogFacility? Facility { get; set; }
		[DataMember]
		public string SubDomain { get; set; }
		[DataMember]
		public string Source { get; set; }
		[DataMember]
		public string LogContext { get; set; }
		[DataMember]
		public string CorrelationId { get; set; }
		[DataMember]
		public int ItemCount { get; set; }
	}
	[Serializable]
	[DataContract(Namespace = "PRIVITIA.Welfare.Common.ServiceModel.V2.ServiceContracts")]
	public class SysLogItemContext
	{
		[DataMember]
		public string Key { get; set; }
		[DataMember]
		public string Value { get; set; }
	}
	[Serializable]
	[DataContract(Namespace = "PRIVITIA.Welfare.Common.ServiceModel.V2.ServiceContracts")]
	public class SysLogItem
	{
		[DataMember]
		public int ItemId { get; set; }
		[DataMember]
		public string Domain { get; set; }
		[DataMember]
		public string SubDomain { get; set; }
		[DataMember]
		public DateTime LogTime { get; set; }
		[DataMember]
		public SysLogLevel LogLevel { get; set; }
		[DataMember]
		public SysLogFacility Facility { get; set; }
		[DataMember]
		public string Source { get; set; }
		[DataMember]
		public string Message { get; set; }
		[DataMember]
		public int MessageCount { get; set; }
		[DataMember]
		public string Content { get; set; }
		[DataMember]
		public string ContentType { get; set; }
		[DataMember]
		public string AssemblyName { get; set; }
		[DataMember]
		public string ActiveActor { get; set; }
		[DataMember]
		public string ActiveUser { get; set; }
		[DataMember]
		public string HostName { get; set; }
		[DataMember]
		public string CorrelationId { get; set; }
		[DataMember]
		public string ApplicationKey { get; set; }
		/// <summary>
		/// The list is null after deserialization when the sender omits it, since the member is not
		/// required.
		/// </summary>
		[DataMember]
		public List<SysLogItemContext> Context { get; set; }
	}
	[MessageContract]
	public class LogRequest
	{
		/// <summary>
		/// Items is the only request body member and is wrapped in the LogRequest element by
		/// default.
		/// </summary>
		[MessageBodyMember]
		public IEnumerable<SysLogItem> Items { get; set; }
	}
	[MessageContract]
	public class LogResponse
	{
		/// <summary>
		/// Success is the only body member of the reply.
		/// </summary>
		[MessageBodyMember]
		public bool Success { get; set; }
	}
}
