/*
 * Lists licensed features as Models.Feature and creates an IFeatureWS client for one of them; the
 * domain is fixed when the factory builds the gateway.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public interface IFeatureGateway
    {
        IEnumerable<Models.Feature> ListLicensedFeatures();
        IFeatureWS CreateFeatureWSForFeature(Models.Feature feature);
    }
}
