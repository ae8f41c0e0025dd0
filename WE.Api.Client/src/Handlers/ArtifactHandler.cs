/*
 * Sets the Authorization header of outgoing requests to an artifact value, using the Artifact
 * scheme by default. The constructors reduce providers and parameterless functions to a scheme
 * plus a per-request function, and give it to the base handler through an
 * AuthorizationHeaderProvider.
 */
using System;
using System.Net.Http;
using WE.Api.Client.Providers;
using WE.Api.Client.Providers.Artifact;

namespace WE.Api.Client.Handlers
{
	public class ArtifactHandler : AuthorizationHeaderHandler
	{
		public const string DefaultAuthorizationScheme = "Artifact";

		public ArtifactHandler(Func<string> artifactProvider, bool overrideCurrent = true)
			: this(DefaultAuthorizationScheme, artifactProvider, overrideCurrent)
		{ }

		public ArtifactHandler(IArtifactProvider artifactProvider, bool overrideCurrent = true)
			: this(DefaultAuthorizationScheme, artifactProvider, overrideCurrent)
		{ }

		public ArtifactHandler(string scheme, IArtifactProvider artifactProvider, bool overrideCurrent = true)
			: this(scheme, new Func<string>(artifactProvider.Get), overrideCurrent)
		{ }

		/// <summary>
		/// The request is ignored, so the artifact comes from whatever the function returns at the
		/// time of each call.
		/// </summary>
		public ArtifactHandler(string scheme, Func<string> artifactProvider, bool overrideCurrent = true)
			: base(new AuthorizationHeaderProvider<HttpRequestMessage>(scheme, _ => artifactProvider()), overrideCurrent)
		{ }

		public ArtifactHandler(string scheme, Func<HttpRequestMessage, string> artifactProvider, bool overrideCurrent = true)
			: base(new AuthorizationHeaderProvider<HttpRequestMessage>(scheme, artifactProvider), overrideCurrent)
		{ }
	}
}
