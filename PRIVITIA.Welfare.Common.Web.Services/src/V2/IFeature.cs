/*
 * Describes a feature identified by Id. It can be activated or deactivated per domain or customer
 * and culture, and can describe itself; domainId defaults to "". Its values can be read and
 * written as FeatureValues, and an installation step can be run with supplied credentials.
 */
using System;
using System.ServiceModel;
using System.Web.Services;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;

namespace PRIVITIA.Welfare.Common.Web.Services.V2
{
    public interface IFeature
    {
        String Id { get; }

        FeatureResult ActivateFeature(string domainOrCustomer, string culture);
        FeatureResult DeactivateFeature(string domainOrCustomer, string culture);

        FeatureDescription GetFeatureDescription(string culture, string domainId = "");

        FeatureValues GetFeatureValues(string domainOrCustomer);
        FeatureResult SetFeatureValues(string domainOrCustomer, FeatureValues values, string culture);

        FeatureResult RunOperationalWsInstallWithCredentials(string domainOrCustomer, string source, string username, string password);
    }
}
