/*
 * Single operation that applies an integration path to every domain.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    public interface IMetaPathRepository
    {
        void AddIntegrationPathForAllDomains();
    }
}
