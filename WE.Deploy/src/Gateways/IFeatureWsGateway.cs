/*
 * Contract for a feature web service. It checks whether a feature id is managed, reads its
 * description for a culture, and reads or generates its values for a domain and identity key. It
 * then sets, activates or deactivates those values, and each of these calls returns a
 * FeatureResult.
 */
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.Common.Data;
using WE.Deploy.Entities;

namespace WE.Deploy.Gateways
{
    public interface IFeatureWsGateway
    {
        bool IsManaged(string featureId);

        /// <summary>
        /// domainId defaults to an empty string, not null.
        /// </summary>
        FeatureDescription GetFeatureDescription(string featureId, string culture, string domainId = "");

        FeatureValues GetFeatureValues(string domainId, string featureId, string identityKey);

        FeatureValues GenerateFeatureValues(string domainId, string featureId, string identityKey);

        FeatureResult SetFeatureValues(string domainId, string featureId, string identityKey, FeatureValues values, string culture);

        FeatureResult Activate(string domainId, string featureId, string identityKey, string culture);

        FeatureResult Deactivate(string domainId, string featureId, string identityKey, string culture);

        FeatureResult RunOperationalWsInstallWithCredentials(string domainOrCustomer, string featureId,
            string source, string username, string password);
    }
}
