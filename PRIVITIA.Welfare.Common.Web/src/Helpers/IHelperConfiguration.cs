/*
 * Settings read by LoadBalancedRequestHelper, with HelperConfiguration building them from
 * configuration keys.
 */
namespace PRIVITIA.Welfare.Common.Web.Helpers
{
    public interface IHelperConfiguration
    {
        string ClientCertificateHeader { get; }
        string PreferredUriScheme { get; }

        bool UseLoadBalancerHeaders { get; }
        bool UrlDecodeClientCertificate { get; }
    }
}
