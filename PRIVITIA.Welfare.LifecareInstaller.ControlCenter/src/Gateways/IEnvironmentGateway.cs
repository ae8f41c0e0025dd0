/*
 * Lists NetworkEnvironment entries; the network is fixed when IGatewayFactory creates the gateway.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public interface IEnvironmentGateway
    {
        IEnumerable<NetworkEnvironment> ListEnvironmentNetworks();
    }
    
}
