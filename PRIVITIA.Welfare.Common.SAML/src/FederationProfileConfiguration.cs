/*
 * Defines the XML-serializable shape of federation settings. There is a list of authentication
 * context class profiles, each pairing SAML authentication method keys with a level of assurance,
 * and a list of named federation profiles. Each profile bundles SP metadata, IdP metadata,
 * response attribute settings and the SamlEduMailToSsnMapping flag. The XmlArray, XmlArrayItem and
 * XmlElement attributes fix the element names used in the XML, and MetaList and MetaObject tag
 * members for the configuration library. All lists and nested objects are created up front, so
 * they start non-null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.DataEncoding;

namespace PRIVITIA.Welfare.Common.SAML
{
    public class FederationProfileConfiguration
    {
        /// <summary>
        /// The element names here, spelling included, are what the serializer reads and writes, so
        /// renaming them changes the XML format.
        /// </summary>
        [XmlArray("AutheticationContextClassProfileList")]
        [XmlArrayItem("AutheticationContextClassProfile", typeof(AutheticationContextClassProfile))]
        [MetaList(typeof(AutheticationContextClassProfile))]
        public List<AutheticationContextClassProfile> AutheticationContextClassProfileList { get; set; } = new List<AutheticationContextClassProfile>();

        [XmlArray("ProfileList")]
        [XmlArrayItem("FederationProfile", typeof(FederationProfile))]
        [MetaList(typeof(FederationProfile))]
        public List<FederationProfile> FederationProfileList { get; set; } = new List<FederationProfile>();
    }

    public class AutheticationContextClassProfile
    {
        public string Name { get; set; }

        [XmlArray("SamlAuthenticationMethodList")]
        [XmlArrayItem("SamlAuthenticationMethod", typeof(SamlAuthenticationMethod))]
        [MetaList(typeof(SamlAuthenticationMethod))]
        public List<SamlAuthenticationMethod> SamlAuthenticationMethodList { get; set; } = new List<SamlAuthenticationMethod>();
    }

    public class SamlAuthenticationMethod
    {
        public string Key { get; set; }
        public string Loa { get; set; } //Level Of Assurance
    }

    public class FederationProfile
    {
        public string Name { get; set; }

        [XmlElement("SAMLSPMetadataConfig")]
        [MetaObject]
        public SamlSpMetadataConfig SamlSpMetadataConfig { get; set; } = new SamlSpMetadataConfig();

        [XmlElement("SAMLIDPMetadataConfig")]
        [MetaObject]
        public SamlIdpMetadataConfig SamlIdpMetadataConfig { get; set; } = new SamlIdpMetadataConfig();

        /// <summary>
        /// This is a plain boolean element with no MetaObject attribute, unlike the nested objects
        /// around it.
        /// </summary>
        [XmlElement("SAMLEduMailToSsnMapping")]
        public bool SamlEduMailToSsnMapping { get; set; }

        [XmlElement("SAMLUserResponseAttributes")]
        [MetaObject]
        public SamlUserResponseAttributes SamlUserResponseAttributes { get; set; } = new SamlUserResponseAttributes();

        /// <summary>
        /// Determines whether the specified object is equal to this one.
        /// </summary>
        /// <param name="obj">The object to compare with this one.</param>
        /// <returns><c>true</c> if the specified object is equal to this one; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Equality ignores Name and SamlEduMailToSsnMapping. Two profiles with different names
            // but equal SP, IdP and response-attribute settings compare equal.
            var other = obj as FederationProfile;
            if (other == null)
            {
                return false;
            }

            return SamlSpMetadataConfig.Equals(other.SamlSpMetadataConfig)
                           && SamlIdpMetadataConfig.Equals(other.SamlIdpMetadataConfig)
                           && SamlUserResponseAttributes.Equals(other.SamlUserResponseAttributes);
        }

        /// <summary>
        /// Returns the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // The hash is built from the same three members that Equals compares, so equal
            // profiles give equal hash codes.
            return HashCodeHelper.GetHashCode(new List<object> { SamlSpMetadataConfig, SamlIdpMetadataConfig, SamlUserResponseAttributes });
        }
    }
}
