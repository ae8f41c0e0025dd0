/*
 * XML-bound settings that pair a RuntimeContext with the list of allowed federation profiles. The
 * list starts out empty instead of null, so it can be iterated even when it is never set.
 */
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class Federation
    {
        [XmlElement("RuntimeContext")]
        public RuntimeContext RuntimeContext { get; set; }

        /// <summary>
        /// The serialized form is an AllowedFederationProfileList element that wraps one
        /// AllowedFederationProfile element per entry.
        /// </summary>
        [XmlArray("AllowedFederationProfileList"), XmlArrayItem("AllowedFederationProfile", typeof(AllowedFederationProfile))]
        [MetaList(typeof(AllowedFederationProfile))]
        public List<AllowedFederationProfile> AllowedFederationProfileList { get; set; } = new List<AllowedFederationProfile>();
    }
}
