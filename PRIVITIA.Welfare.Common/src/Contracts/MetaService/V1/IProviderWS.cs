/*
 * Declares the V1 meta service provider calls as a plain interface without WCF attributes. Its
 * calls export, load and save change sets, list values and domains, read values for a key,
 * validate data, and read and write user configuration.
 */
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    public interface IProviderWs
    {
        LoadChangeSetResponse ExportChangeSet(LoadChangeSetRequest request);

        LoadChangeSetResponse LoadChangeSet(LoadChangeSetRequest request);

        ListValuesResponse ListValues(ListValuesRequest request);

        SaveChangeSetResponse SaveChangeSet(SaveChangeSetRequest request);

        ListDomainsResponse ListDomains(ListDomainsRequest request);
        GetConfigurationResponse GetConfigurationValuesForKey(GetConfigurationRequest request);
        SaveChangeSetResponse ValidateData(ListDomainsRequest domain);
        UserConfigurationResponse ReadUserConfiguration(UserConfigurationRequest request);
        bool WriteUserConfiguration(UserConfigurationRequest request);
    }
}
