/*
 * Supplies an artifact service client for a configuration domain, constructing a new
 * ArtifactService on every call without caching.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel;

namespace WE.Api.Client.Providers.Artifact
{
    public class ArtifactServiceProvider :
        IProvider<IArtifactServiceClient, IConfigurationDomain>
    {
        #region Public Methods

        public IArtifactServiceClient Get(IConfigurationDomain domain)
        {
            return new ArtifactService(domain);
        }

        #endregion
    }
}
