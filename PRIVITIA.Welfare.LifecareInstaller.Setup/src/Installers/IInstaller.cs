/*
 * Top-level installer contract; only Install reports its outcome, as a bool.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    public interface IInstaller
    {
        bool Install();

        void Uninstall();

        void Rollback();

        void ActivateFeatures();
    }
}
