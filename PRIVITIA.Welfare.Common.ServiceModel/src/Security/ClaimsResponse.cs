/*
 * A message contract that returns a set of claims in its body and has no headers.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	#region Using Directives

	using System.Collections.Generic;
	using System.Security.Claims;
	using System.ServiceModel;

	#endregion

	[MessageContract]
	public class ClaimsResponse
	{
		[MessageBodyMember]
		public IEnumerable<Claim> Claims { get; set; }

		public ClaimsResponse()
		{
		}
	}
}
