/*
 * A base message contract that puts the caller's user context in a SOAP header named UserContext
 * under the V1 namespace, so that derived requests inherit it.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.V1
{
	#region Using Directives

	using System.ServiceModel;
	using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;

	#endregion

	[MessageContract]
	public class UserContextRequest
	{
		[MessageHeader(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1",
			Name = "UserContext")]
		public UserContextData UserContext { get; set; }

		public UserContextRequest()
		{
		}
	}
}
