/*
 * WCF data contract that carries a domain id and a UI culture name.
 */
using System;
using System.Runtime.Serialization;
namespace PRIVITIA.Welfare.Common.ServiceModel
{
	[DataContract]
	public class DomainIdData
	{
		[DataMember]
		public String UICulture { get; set; }
		[DataMember]
		public String DomainId { get; set; }
	}
}
