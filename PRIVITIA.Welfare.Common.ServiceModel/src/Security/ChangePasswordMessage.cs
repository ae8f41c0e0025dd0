/*
 * Message contracts for changing a password. The request carries the method, the old and new
 * passwords and user properties in its body, and the response returns only a status.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	[MessageContract]
	public class ChangePasswordMessage
	{
		[MessageBodyMember]
		public string Method { get; set; }
		[MessageBodyMember]
		public string OldPassword { get; set; }
		[MessageBodyMember]
		public string NewPassword { get; set; }
		[MessageBodyMember]
		public Dictionary<string, string> UserProperties { get; set; }

		public ChangePasswordMessage()
		{
		}
	}

	[MessageContract]
	public class ChangePasswordResponse
	{
		[MessageBodyMember]
		public ChangePasswordResponseStatus Status { get; set; }

		public ChangePasswordResponse()
		{
		}
	}
}
