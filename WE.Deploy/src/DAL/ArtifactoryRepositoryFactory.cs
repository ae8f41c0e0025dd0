/*
 * Creates a new repository from the given configuration on every call and keeps nothing between
 * calls.
 */
using WE.Deploy.Interfaces.DAL;

namespace WE.Deploy.DAL
{
    public class ArtifactoryRepositoryFactory : IArtifactoryRepositoryFactory
    {
        public IArtifactoryRepository Create(IArtifactoryConfiguration configuration)
        {
            return new ArtifactoryRepository(configuration);
        }
    }
}
