/*
 * Resolves a single sign-on artifact into its token (IDPResolverProvider asks the artifact service).
 */
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public interface IResolverProvider
    {
        Token ResolveArtifact(string artifact, string domain);
    }
}
