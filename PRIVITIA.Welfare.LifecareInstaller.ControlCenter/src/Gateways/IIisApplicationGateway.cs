/*
 * Lists the movable IIS applications, given a map from string keys to string lists, and stores
 * override roles for a set of applications.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public interface IIisApplicationGateway
    {
        IEnumerable<IisApplication> ListMovableIisApplications(Dictionary<string, IList<string>> serverRolesMapper);
        void SetOverrideRoles(IEnumerable<IisApplication> iisApplications);
    }
}
