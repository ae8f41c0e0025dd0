/*
 * An XML-bound settings tree. A runtime context has a Public item and an Intranet item, and each
 * holds a default federation profile plus an Actor element. That Actor element carries
 * Actor_Professional, Actor_Client and Actor_Relative items, and each of those has its own default
 * federation profile.
 */
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class RuntimeContext
    {
        [XmlElement("Public")]
        public RuntimeContextItem Public { get; set; }

        [XmlElement("Intranet")]
        public RuntimeContextItem Intranet { get; set; }
    }

    public class RuntimeContextItem
    {
        /// <summary>
        /// With no XmlElement attribute, this property serializes under its own name.
        /// </summary>
        public string DefaultFederationProfile { get; set; }

        [XmlElement("Actor")]
        public RuntimeActor RuntimeActor { get; set; }

    }

    public class RuntimeActor
    {
        [XmlElement("Actor_Professional")]
        public RuntimeActorItem Professional { get; set; }

        [XmlElement("Actor_Client")]
        public RuntimeActorItem Client { get; set; }

        [XmlElement("Actor_Relative")]
        public RuntimeActorItem Relative { get; set; }
    }

    public class RuntimeActorItem
    {
        public string DefaultFederationProfile { get; set; }
    }
}
