/*
 * A message contract for the answer to authentication, with user properties and a status in its
 * body.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	[MessageContract]
	public class AuthenticationResponse
	{
		[MessageBodyMember]
		public Dictionary<string, string> UserProperties { get; set; }
		[MessageBodyMember]
		public AuthenticationResponseStatus Status { get; set; }

		public AuthenticationResponse()
		{
		}
	}
}
