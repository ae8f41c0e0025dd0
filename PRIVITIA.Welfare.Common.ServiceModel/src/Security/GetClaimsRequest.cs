/*
 * An authenticated message that asks for claims and names the claims context in its body.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	[MessageContract]
	public class GetClaimsRequest : AuthenticatedMessage
	{
		[MessageBodyMember]
		public string ClaimsContext { get; set; }

		public GetClaimsRequest()
		{
		}
	}
}
