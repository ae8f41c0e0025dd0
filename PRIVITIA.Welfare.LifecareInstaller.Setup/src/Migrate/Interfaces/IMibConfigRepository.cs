/*
 * Read-only variant that loads a MibConfig by name and has no Save.
 */
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Migrate.Interfaces
{
    public interface IMibConfigRepository
    {
        MibConfig Load(string name);
    }
}
