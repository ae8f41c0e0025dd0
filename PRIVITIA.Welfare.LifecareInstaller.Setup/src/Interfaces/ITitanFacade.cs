/*
 * Reads a string value by object, section and key, defaulting to empty.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    public interface ITitanFacade
    {
        string GetString(string tssObject, string section, string key, string defaultValue = "");
    }
}
