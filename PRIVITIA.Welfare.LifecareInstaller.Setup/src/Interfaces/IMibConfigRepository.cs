/*
 * Loads and saves MibConfig objects by name.
 */
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    public interface IMibConfigRepository
    {
        MibConfig Load(string name);

        void Save(string name, MibConfig config);
    }
}
