/*
 * Message contract base with three SOAP headers in one namespace: artifact data, authorization
 * context and client IP. AuthenticatedHeaderInspector reads the AuthorizationContext header by
 * exactly this name and namespace.
 */
using System.ServiceModel;
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	[MessageContract]
	public class AuthenticatedMessage : IAuthenticatedMessageHost
	{
		[MessageHeader(Name = "ArtifactData", Namespace = "PRIVITIA.Welfare.Common.ServiceModel.Security")]
		public ArtifactData ArtifactData { get; set; }
		[MessageHeader(Name = "AuthorizationContext", Namespace = "PRIVITIA.Welfare.Common.ServiceModel.Security")]
		public string AuthorizationContext { get; set; }
		[MessageHeader(Name = "ClientIpAddr", Namespace = "PRIVITIA.Welfare.Common.ServiceModel.Security")]
		public string ClientIpAddr { get; set; }
	}
}
