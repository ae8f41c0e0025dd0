/*
 * The hosts of the environment as the configuration lists them, and the local machine's name.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common
{
    public interface IEnvironmentInfo
    {
        string Fqdn { get; }
        EnvironmentHost GetHost(string hostname = null);
        IEnumerable<EnvironmentHost> GetHosts();
        string GetOnPremiseDomainId(string domainId);
    }
}
