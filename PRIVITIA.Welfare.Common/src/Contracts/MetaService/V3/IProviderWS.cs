/*
 * Declares the V3 WCF provider contract for reading configuration. Every read takes a
 * GetConfigurationRequest and answers in a full, Tiny or Bulk response, either for one key
 * (ForKey) or as a whole, and ListDomains lists the domains.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.MetaService/V3")]
    public interface IProviderWs
    {
        [OperationContract]
        GetConfigurationResponse GetConfigurationValuesForKey(GetConfigurationRequest request);

        [OperationContract]
        GetConfigurationResponse GetConfiguration(GetConfigurationRequest request);

        [OperationContract]
        GetConfigurationResponseTiny GetConfigurationValuesTinyForKey(GetConfigurationRequest request);

        [OperationContract]
        GetConfigurationResponseTiny GetConfigurationTiny(GetConfigurationRequest request);

        [OperationContract]
        GetConfigurationResponseBulk GetConfigurationBulk(GetConfigurationRequest request);

        [OperationContract]
        ListDomainsResponse ListDomains(ListDomainsRequest request);
    }
}
