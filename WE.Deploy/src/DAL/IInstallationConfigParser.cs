/*
 * Contract that turns installation config XML from a zip into an IisAppConfig. The version and
 * both slot flags are optional, and the version defaults to an empty string.
 */
using WE.Deploy.Entities;

namespace WE.Deploy.DAL
{
    public interface IInstallationConfigParser
    {
        IisAppConfig Parse(string zipName, string installationConfigXml, string version = "",
            bool isSlot = false, bool createSlotApplication = false);
    }
}
