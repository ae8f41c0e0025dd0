/*
 * A message contract whose four headers carry the artifact data, authorization context, external
 * domain id and client IP address with an internal call bound for an external domain.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	#region Using Directives

	using System.ServiceModel;

	#endregion

	/// <summary>
	/// A simple message contract defining the header around a message that is pass internally
	/// to a service that is about to be dispatched to the third party external domain for processing.
	/// </summary>
	[MessageContract]
	public class ExternalDomainRequest : IAuthenticatedMessageHost
	{
		/// <summary>
		/// These header names and this namespace must stay the same as the ones
		/// ExternalDomainHeaderInspector searches for.
		/// </summary>
		[MessageHeader(Name = "ArtifactData",
			Namespace = "PRIVITIA.Welfare.Common.ServiceModel.Security")]
		public ArtifactData ArtifactData { get; set; }
		[MessageHeader(Name = "AuthorizationContext",
			Namespace = "PRIVITIA.Welfare.Common.ServiceModel.Security")]
		public string AuthorizationContext { get; set; }
		[MessageHeader(Name = "ExternalDomain",
			Namespace = "PRIVITIA.Welfare.Common.ServiceModel.Security")]
		public string ExternalDomainId { get; set; }
		[MessageHeader(Name = "ClientIpAddr",
			Namespace = "PRIVITIA.Welfare.Common.ServiceModel.Security")]
		public string ClientIpAddr { get; set; }

		public ExternalDomainRequest()
		{
		}
	}
}
