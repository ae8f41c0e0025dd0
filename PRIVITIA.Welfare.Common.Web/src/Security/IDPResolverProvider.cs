using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;
using PRIVITIA.Welfare.Common.ServiceModel;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    /// <summary>
    /// IDP Resolver Provider for SSO Artifact resolution.
    /// </summary>
    public class IDPResolverProvider : IResolverProvider
    {
        /// <summary>
        /// Resolves artifact and returns the Token containing SSO token details.
        /// </summary>
        public Token ResolveArtifact(string artifact, string domain)
        {
            ArtifactService artifactService = new ArtifactService(domain);
            return artifactService.ResolveArtifact(artifact);
        }

    }
}
