using WE.Deploy.DAL;

namespace WE.Deploy.Interfaces.DAL
{
    public interface IArtifactoryRepositoryFactory
    {
        IArtifactoryRepository Create(IArtifactoryConfiguration configuration);
    }
}
