using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public interface IArtifactServiceClient
    {
        /// <summary>Create a single artifact.</summary>
        /// <param name="identityKey"></param>
        /// <returns></returns>
        string CreateArtifact(string identityKey);

        /// <summary>Resolve an artifact.</summary>
        /// <param name="artifact"></param>
        /// <returns></returns>
        Token ResolveArtifact(string artifact);

        /// <summary>Resolve a federated artifact.</summary>
        /// <param name="artifact"></param>
        /// <param name="federatedDomain"></param>
        /// <param name="resolverMak"></param>
        /// <returns></returns>
        Token ResolveFederatedArtifact(string artifact, string federatedDomain, string resolverMak);
    }
}
