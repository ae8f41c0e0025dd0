/*
 * A request for roles. It inherits the user context header from UserContextRequest, and its body
 * carries a GetRolesData holding a dictionary of principal information.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.V1
{
	#region Using Directives

	using System.Runtime.Serialization;
	using System.ServiceModel;
	using System.Collections.Generic;

	#endregion

	[DataContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1")]
	public class GetRolesData : IExtensibleDataObject
	{
		#region Contract

		[DataMember]
		public Dictionary<string, string> PrincipalInformation { get; set; }

		#endregion Contract

		#region IExtensibleDataObject Members

		/// <summary>
		/// Keeps members this contract does not know, so data from newer senders survives a round
		/// trip.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }

		#endregion IExtensibleDataObject Members

		public GetRolesData()
		{
		}
	}

	[MessageContract]
	public class GetRolesRequest : UserContextRequest
	{
		/// <summary>
		/// The enveloped body that will cause WCF to internally generate appropriate
		/// clean XML and support advanced WCF SOAP functionality.
		/// </summary>
		[MessageBodyMember]
		public GetRolesData getRolesData;

		public GetRolesRequest()
		{
		}
	}
}
