/*
 * Reads all GemFlag entries and saves a whole list of them back in one call.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public interface IGemFlagGateway
    {
        IEnumerable<GemFlag> ListGemFlags();
        void SaveGemFlags(List<GemFlag> flags);
    }
}
