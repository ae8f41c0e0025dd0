/*
 * REST-style WCF contract that returns an XML metadata document, either for a domain or for a
 * domain and a federation profile.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Linq;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1
{
    [ServiceContract]
    public interface ISAMLMetaData
    {
        /// <summary>
        /// WebGet binds the single path segment of a GET request to the domain parameter by name.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "{domain}")]
        XElement GetMetaDataDomain(string domain);

        /// <summary>
        /// Two-segment GET path: the first segment binds domain and the second binds
        /// federationprofile.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "{domain}/{federationprofile}")]
        XElement GetMetaDataDomainFederationProfile(string domain, string federationprofile);
    }
}
