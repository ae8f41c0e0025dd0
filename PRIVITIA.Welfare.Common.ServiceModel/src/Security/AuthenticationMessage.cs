/*
 * A message contract for an authentication call, with the method name and a dictionary of user
 * credentials in its body.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	[MessageContract]
	public class AuthenticationMessage
	{
		[MessageBodyMember]
		public string Method { get; set; }
		[MessageBodyMember]
		public Dictionary<string, string> UserCredentials { get; set; }

		public AuthenticationMessage()
		{
		}
	}
}
