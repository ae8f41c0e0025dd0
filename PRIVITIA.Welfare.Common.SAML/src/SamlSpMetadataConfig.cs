/*
 * Models the service-provider side of a SAML metadata configuration as an XML-serializable object
 * graph: a root object with scalar settings and six lists of child records, where each child type
 * defines value equality and an ordinal ordering. Create takes the root object from a federation
 * profile through SamlConfigurationHelper and then rewrites it in place. Unless the entity ID is
 * marked static, it gets the domain and profile appended, and each consumer and logout URL is
 * passed through the configuration reader's URI expansion. Root equality compares the lists as
 * unordered multisets by sorting both sides with the child types' CompareTo. Those CompareTo
 * methods therefore have to give a total order that agrees with Equals, or equal lists may sort
 * differently and compare unequal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.DataEncoding;

// ReSharper disable once CheckNamespace
namespace PRIVITIA.Welfare.Common.SAML
{
    /// <summary>
    /// String settings stay null when their element is absent from the XML, while the six lists
    /// start as empty lists; Equals, Overload and OverloadAssertionConsumerService call Count and
    /// OrderBy on the lists directly.
    /// </summary>
    public class SamlSpMetadataConfig
    {
        /// <summary>
        /// The XmlElement names set the exact element spelling the XML must use, which differs in
        /// casing from the property name.
        /// </summary>
        [XmlElement("EntityID")]
        public string EntityId { get; set; }

        /// <summary>
        /// When true, Create leaves EntityId exactly as configured; when false it appends the
        /// domain and profile; this flag takes no part in Equals, GetHashCode or Overload.
        /// </summary>
        [XmlElement("EntityIDStatic")]
        public bool EntityIdStatic { get; set; }

        [XmlElement("NameIDFormat")]
        public string NameIdFormat { get; set; }

        public string OrganizationName { get; set; }

        public string OrganizationDisplayName { get; set; }

        [XmlElement("OrganizationURL")]
        public string OrganizationUrl { get; set; }

        public string DiscoveryLocation { get; set; }

        public string DiscoveryShortcut { get; set; }

        public string CertificateThumbprint { get; set; }

        public string CertificateThumbprintPhaseIn { get; set; }

        public bool UseNamespaces { get; set; }

        /// <summary>
        /// Derived from EnableSingleLogout and excluded from XML, so it is never written out; true
        /// only for "1" or "true" in any letter case, so null, "0", "yes" or "true " with a
        /// trailing space all give false.
        /// </summary>
        [XmlIgnore]
        public bool UseSingleLogout
        {
            get
            {
                return EnableSingleLogout != null
                    && (EnableSingleLogout == "1"
                        || EnableSingleLogout.Equals("true", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Raw text as read from XML; UseSingleLogout is its interpreted boolean value, and Equals
        /// compares both.
        /// </summary>
        public string EnableSingleLogout { get; set; }

        public string ServiceName { get; set; }

        public string Logo { get; set; }

        public int LogoHeight { get; set; }

        public int LogoWidth { get; set; }

        /// <summary>
        /// Each list is serialized as a wrapper element holding one child element per item, with
        /// the item element name given by XmlArrayItem.
        /// </summary>
        [XmlArray("MDUIExtensionList")]
        [XmlArrayItem("MduiExtension", typeof(MduiExtension))]
        [MetaList(typeof(MduiExtension))]
        public List<MduiExtension> MDUIExtensionList { get; set; } = new List<MduiExtension>();

        [XmlArray("EntityAttributeList")]
        [XmlArrayItem("EntityAttribute", typeof(EntityAttribute))]
        [MetaList(typeof(EntityAttribute))]
        public List<EntityAttribute> EntityAttributeList { get; set; } = new List<EntityAttribute>();

        [XmlArray("RequestedAttributeList")]
        [XmlArrayItem("RequestedAttribute", typeof(RequestedAttribute))]
        [MetaList(typeof(RequestedAttribute))]
        public List<RequestedAttribute> RequestedAttributeList { get; set; } = new List<RequestedAttribute>();

        [XmlArray("ContactPersonList")]
        [XmlArrayItem("ContactPerson", typeof(ContactPerson))]
        [MetaList(typeof(ContactPerson))]
        public List<ContactPerson> ContactPersonList { get; set; } = new List<ContactPerson>();

        [XmlArray("AssertionConsumerServiceList")]
        [XmlArrayItem("AssertionConsumerService", typeof(AssertionConsumerService))]
        [MetaList(typeof(AssertionConsumerService))]
        public List<AssertionConsumerService> AssertionConsumerServiceList { get; set; } = new List<AssertionConsumerService>();

        [XmlArray("SingleLogoutServiceList")]
        [XmlArrayItem("SingleLogoutService", typeof(SingleLogoutService))]
        [MetaList(typeof(SingleLogoutService))]
        public List<SingleLogoutService> SingleLogoutServiceList { get; set; } = new List<SingleLogoutService>();

        /// <summary>
        /// Returns false for null or any other type; otherwise needs every scalar setting and all
        /// six lists to match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SamlSpMetadataConfig samlSpMetadataConfig))
            {
                return false;
            }

            // Strings are compared with ==, which is ordinal value equality with two nulls
            // counting as equal. Each list is sorted on both sides with its item type's CompareTo
            // before SequenceEqual, so [A,B] equals [B,A], but [A,A,B] does not equal [A,B,B]
            // because duplicates must match in number.
            return (EntityId == samlSpMetadataConfig.EntityId) &&
                   (NameIdFormat == samlSpMetadataConfig.NameIdFormat) &&
                   (OrganizationName == samlSpMetadataConfig.OrganizationName) &&
                   (OrganizationDisplayName == samlSpMetadataConfig.OrganizationDisplayName) &&
                   (OrganizationUrl == samlSpMetadataConfig.OrganizationUrl) &&
                   (DiscoveryLocation == samlSpMetadataConfig.DiscoveryLocation) &&
                   (DiscoveryShortcut == samlSpMetadataConfig.DiscoveryShortcut) &&
                   (CertificateThumbprint == samlSpMetadataConfig.CertificateThumbprint) &&
                   (CertificateThumbprintPhaseIn == samlSpMetadataConfig.CertificateThumbprintPhaseIn) &&
                   (UseNamespaces == samlSpMetadataConfig.UseNamespaces) &&
                   (UseSingleLogout == samlSpMetadataConfig.UseSingleLogout) &&
                   (EnableSingleLogout == samlSpMetadataConfig.EnableSingleLogout) &&
                   (ServiceName == samlSpMetadataConfig.ServiceName) &&
                   (Logo == samlSpMetadataConfig.Logo) &&
                   (LogoHeight == samlSpMetadataConfig.LogoHeight) &&
                   (LogoWidth == samlSpMetadataConfig.LogoWidth) &&
                   MDUIExtensionList.OrderBy(e => e).SequenceEqual(samlSpMetadataConfig.MDUIExtensionList.OrderBy(e => e)) &&
                   EntityAttributeList.OrderBy(e => e).SequenceEqual(samlSpMetadataConfig.EntityAttributeList.OrderBy(e => e)) &&
                   RequestedAttributeList.OrderBy(e => e).SequenceEqual(samlSpMetadataConfig.RequestedAttributeList.OrderBy(e => e)) &&
                   ContactPersonList.OrderBy(e => e).SequenceEqual(samlSpMetadataConfig.ContactPersonList.OrderBy(e => e)) &&
                   AssertionConsumerServiceList.OrderBy(e => e).SequenceEqual(samlSpMetadataConfig.AssertionConsumerServiceList.OrderBy(e => e)) &&
                   SingleLogoutServiceList.OrderBy(e => e).SequenceEqual(samlSpMetadataConfig.SingleLogoutServiceList.OrderBy(e => e));
        }

        /// <summary>
        /// Hashes only scalar settings, so two configs that are equal under Equals feed the same
        /// values into the hash, and configs that differ only in list contents hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(new List<object> {EntityId, NameIdFormat, OrganizationName, OrganizationDisplayName,
                                                                OrganizationDisplayName, OrganizationUrl, DiscoveryLocation, DiscoveryShortcut,
                                                                CertificateThumbprint, CertificateThumbprintPhaseIn, UseNamespaces,
                                                                UseSingleLogout, EnableSingleLogout, ServiceName,
                                                                Logo, LogoHeight, LogoWidth});
        }

        /// <summary>
        /// Looks up the profile's metadata config and returns that same instance after modifying
        /// it; no new instance is built here, so a caller that changes the result changes the
        /// object the profile lookup handed out.
        /// </summary>
        public static SamlSpMetadataConfig Create(string metaDomain, string federationProfile,
            RuntimeContext runtimeContext = null)
        {
            var reader = ConfigurationManager.GetReader(metaDomain);
            var serializer = new ConfigurationSerializer2(ConfigurationManager.Instance, metaDomain);
            var samlSpecialConfig = SamlConfigurationHelper.GetFederationProfile(metaDomain, federationProfile).SamlSpMetadataConfig;
            if (!samlSpecialConfig.EntityIdStatic)
            {
                // For example, EntityId "sp" with metaDomain "d1" and profile "p1" becomes
                // "sp/d1/p1"; the suffix is appended on each call that reaches this line.
                samlSpecialConfig.EntityId = samlSpecialConfig.EntityId + @"/" + metaDomain + @"/" + federationProfile;
            }

            // Skipped when the list is null; otherwise each entry's URL is replaced in place with
            // its expanded form.
            if (samlSpecialConfig.AssertionConsumerServiceList != null)
            {
                foreach (var acs in samlSpecialConfig.AssertionConsumerServiceList)
                {
                    // A reader is obtained for each entry; when ExpandMakUri cannot resolve the
                    // value, the original text is kept.
                    acs.AssertionConsumerServiceUrl = ExpandMakUri(ConfigurationManager.GetReader(metaDomain), acs.AssertionConsumerServiceUrl);
                }
            }

            if (samlSpecialConfig.SingleLogoutServiceList != null)
            {
                foreach (var sls in samlSpecialConfig.SingleLogoutServiceList)
                {
                    sls.SingleLogoutLocation = ExpandMakUri(ConfigurationManager.GetReader(metaDomain), sls.SingleLogoutLocation);
                }
            }

            return samlSpecialConfig;
        }

        /// <summary>
        /// Merges another config into this one. A string setting takes the argument's value unless
        /// that value is null, and a list is replaced only when the argument's list is non-empty.
        /// Consumer services follow their own rule in OverloadAssertionConsumerService, and
        /// EntityIdStatic is not touched.
        /// </summary>
        private void Overload(SamlSpMetadataConfig samlSpecialConfig)
        {
            EntityId = samlSpecialConfig.EntityId ?? EntityId;
            NameIdFormat = samlSpecialConfig.NameIdFormat ?? NameIdFormat;
            OrganizationName = samlSpecialConfig.OrganizationName ?? OrganizationName;
            OrganizationDisplayName = samlSpecialConfig.OrganizationDisplayName ?? OrganizationDisplayName;
            OrganizationUrl = samlSpecialConfig.OrganizationUrl ?? OrganizationUrl;
            DiscoveryLocation = samlSpecialConfig.DiscoveryLocation ?? DiscoveryLocation;
            DiscoveryShortcut = samlSpecialConfig.DiscoveryShortcut ?? DiscoveryShortcut;
            CertificateThumbprint = samlSpecialConfig.CertificateThumbprint ?? CertificateThumbprint;
            CertificateThumbprintPhaseIn = samlSpecialConfig.CertificateThumbprintPhaseIn ?? CertificateThumbprintPhaseIn;
            // Value-type settings have no unset marker, so they are always taken from the
            // argument, even when it holds false or 0.
            UseNamespaces = samlSpecialConfig.UseNamespaces;
            EnableSingleLogout = samlSpecialConfig.EnableSingleLogout ?? EnableSingleLogout;
            ServiceName = samlSpecialConfig.ServiceName ?? ServiceName;
            Logo = samlSpecialConfig.Logo ?? Logo;
            LogoHeight = samlSpecialConfig.LogoHeight;
            LogoWidth = samlSpecialConfig.LogoWidth;
            // A non-empty list from the argument is assigned by reference, so both configs then
            // share the same list instance.
            MDUIExtensionList = (samlSpecialConfig.MDUIExtensionList.Count == 0) ? MDUIExtensionList : samlSpecialConfig.MDUIExtensionList;
            EntityAttributeList = (samlSpecialConfig.EntityAttributeList.Count == 0) ? EntityAttributeList : samlSpecialConfig.EntityAttributeList;
            RequestedAttributeList = (samlSpecialConfig.RequestedAttributeList.Count == 0) ? RequestedAttributeList : samlSpecialConfig.RequestedAttributeList;
            ContactPersonList = (samlSpecialConfig.ContactPersonList.Count == 0) ? ContactPersonList : samlSpecialConfig.ContactPersonList;
            // Consumer services are not replaced wholesale; only the first URL is carried over, as
            // OverloadAssertionConsumerService shows.
            AssertionConsumerServiceList = OverloadAssertionConsumerService(samlSpecialConfig.AssertionConsumerServiceList);
            SingleLogoutServiceList = (samlSpecialConfig.SingleLogoutServiceList.Count == 0) ? SingleLogoutServiceList : samlSpecialConfig.SingleLogoutServiceList;
        }

        /// <summary>
        /// Copies only the first entry's URL from the argument onto this config's first entry; ids,
        /// bindings and all later entries of the argument are ignored. This config needs at least
        /// one consumer service whenever the argument has one, because [0] is indexed on both
        /// lists, and the returned list is always this config's own list.
        /// </summary>
        private List<AssertionConsumerService> OverloadAssertionConsumerService(List<AssertionConsumerService> specialAsseritonConsumerServiceList)
        {
            if (specialAsseritonConsumerServiceList.Count != 0)
            {
                AssertionConsumerServiceList[0].AssertionConsumerServiceUrl = specialAsseritonConsumerServiceList[0].AssertionConsumerServiceUrl;
            }

            return AssertionConsumerServiceList;
        }

        /// <summary>
        /// Returns the reader's resolved URI as text; any exception from ReadUri is caught, and the
        /// input string is then returned unchanged.
        /// </summary>
        private static string ExpandMakUri(IConfigurationReader reader, string value)
        {
            try
            {
                return reader.ReadUri(value).ToString();
            }
            catch (Exception)
            {
                return value;
            }
        }
    }

    /// <summary>
    /// One consumer endpoint; Equals, GetHashCode and CompareTo all use the same three string
    /// fields.
    /// </summary>
    public class AssertionConsumerService : IComparable
    {
        public string AssertionConsumerId { get; set; }

        public string AssertionConsumerServiceUrl { get; set; }

        public string AssertionConsumerBinding { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is AssertionConsumerService samlAssertionConsumerServiceMetadata))
            {
                return false;
            }

            return (AssertionConsumerId == samlAssertionConsumerServiceMetadata.AssertionConsumerId) &&
                   (AssertionConsumerServiceUrl == samlAssertionConsumerServiceMetadata.AssertionConsumerServiceUrl) &&
                   (AssertionConsumerBinding == samlAssertionConsumerServiceMetadata.AssertionConsumerBinding);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(new List<object> {AssertionConsumerId, AssertionConsumerServiceUrl, AssertionConsumerBinding});
        }

        /// <summary>
        /// Orders ordinally by id, then URL, then binding; for example, ids "1" and "2" give a
        /// negative result whatever the URLs. An argument that is null or of another type is
        /// treated as having all fields null, and string.Compare puts null before any string, so
        /// the result is positive unless this object's fields are null too.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as AssertionConsumerService;

            var id = string.Compare(AssertionConsumerId, other?.AssertionConsumerId, StringComparison.Ordinal);
            var url = string.Compare(AssertionConsumerServiceUrl, other?.AssertionConsumerServiceUrl, StringComparison.Ordinal);
            var binding = string.Compare(AssertionConsumerBinding, other?.AssertionConsumerBinding, StringComparison.Ordinal);

            if (id != 0)
            {
                return id;
            }

            if (url != 0)
            {
                return url;
            }

            return binding;
        }
    }

    public class SingleLogoutService : IComparable
    {
        public string SingleLogoutLocation { get; set; }

        public string SingleLogoutBinding { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is SingleLogoutService samlSingleLogoutServiceMetadata))
            {
                return false;
            }

            return (SingleLogoutLocation == samlSingleLogoutServiceMetadata.SingleLogoutLocation) &&
                   (SingleLogoutBinding == samlSingleLogoutServiceMetadata.SingleLogoutBinding);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(new List<object> { SingleLogoutLocation, SingleLogoutBinding });
        }

        /// <summary>
        /// Orders ordinally by location, then binding; a null or foreign argument compares as
        /// all-null fields, as in AssertionConsumerService.CompareTo.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as SingleLogoutService;

            var location = string.Compare(SingleLogoutLocation, other?.SingleLogoutLocation, StringComparison.Ordinal);
            var binding = string.Compare(SingleLogoutBinding, other?.SingleLogoutBinding, StringComparison.Ordinal);

            if (location != 0)
            {
                return location;
            }

            return binding;
        }
    }

    public class ContactPerson : IComparable
    {
        public SAML2.Meta.ContactTypeType Type { get; set; }

        public string Company { get; set; }

        public string GivenName { get; set; }

        public string Surname { get; set; }

        public string EmailAddress { get; set; }

        public string TelephoneNumber { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is ContactPerson samlContactPersonMetadata))
            {
                return false;
            }

            return (Type == samlContactPersonMetadata.Type) &&
                   (Company == samlContactPersonMetadata.Company) &&
                   (GivenName == samlContactPersonMetadata.GivenName) &&
                   (Surname == samlContactPersonMetadata.Surname) &&
                   (EmailAddress == samlContactPersonMetadata.EmailAddress) &&
                   (TelephoneNumber == samlContactPersonMetadata.TelephoneNumber);
        }

        /// <summary>
        /// Type is not in the hash; this still agrees with Equals, because contacts that are equal
        /// there also share these five fields.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(new List<object> { Company, GivenName, Surname, EmailAddress, TelephoneNumber });
        }

        /// <summary>
        /// Orders ordinally by company, surname, given name, e-mail and phone, and by Type only
        /// when all five strings match. For example, two contacts with the same company but
        /// surnames "Ab" and "Ba" order by surname without looking at given names.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as ContactPerson;

            var company = string.Compare(Company, other?.Company, StringComparison.Ordinal);
            var surname = string.Compare(Surname, other?.Surname, StringComparison.Ordinal);
            var givenName = string.Compare(GivenName, other?.GivenName, StringComparison.Ordinal);
            var emailAddress = string.Compare(EmailAddress, other?.EmailAddress, StringComparison.Ordinal);
            var phoneNumber = string.Compare(TelephoneNumber, other?.TelephoneNumber, StringComparison.Ordinal);
            
            if (company != 0)
            {
                return company;
            }
            
            if (surname != 0)
            {
                return surname;
            }
            
            if (givenName != 0)
            {
                return givenName;
            }
            
            if (emailAddress != 0)
            {
                return emailAddress;
            }

            if (phoneNumber != 0)
            {
                return phoneNumber;
            }

            return Type.CompareTo(other?.Type);
        }
    }

    public class RequestedAttribute : IComparable
    {
        public String FriendlyName { get; set; }

        public String Name { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is RequestedAttribute samlAttributeMetadata))
            {
                return false;
            }

            return (FriendlyName == samlAttributeMetadata.FriendlyName) &&
                   (Name == samlAttributeMetadata.Name);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(new List<object> { FriendlyName, Name });
        }

        /// <summary>
        /// Orders by FriendlyName first, then Name, both ordinally; two attributes with the same
        /// Name but different FriendlyName are distinct and are ordered by FriendlyName.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as RequestedAttribute;

            var friendlyName = string.Compare(FriendlyName, other?.FriendlyName, StringComparison.Ordinal);
            var name = string.Compare(Name, other?.Name, StringComparison.Ordinal);

            if (friendlyName != 0)
            {
                return friendlyName;
            }

            return name;
        }
    }

    public class EntityAttribute : IComparable
    {
        public string Type { get; set; }

        public string Name { get; set; }

        public string FriendlyName { get; set; }

        /// <summary>
        /// Values are compared as an unordered multiset in Equals and in sorted order in CompareTo.
        /// </summary>
        [XmlArray("Values")]
        [XmlArrayItem("EntityAttributeValue", typeof(EntityAttributeValue))]
        [MetaList(typeof(EntityAttributeValue))]
        public List<EntityAttributeValue> Values { get; set; } = new List<EntityAttributeValue>();

        /// <summary>
        /// Values are sorted on both sides before SequenceEqual, so ["b","a"] equals ["a","b"],
        /// while ["a","a"] does not equal ["a"].
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is EntityAttribute samlEntityAttributeMetadata))
            {
                return false;
            }

            return (Type == samlEntityAttributeMetadata.Type) &&
                   (Name == samlEntityAttributeMetadata.Name) &&
                   (FriendlyName == samlEntityAttributeMetadata.FriendlyName) &&
                   Values.OrderBy(e => e).SequenceEqual(samlEntityAttributeMetadata.Values.OrderBy(e => e));
        }

        /// <summary>
        /// Hashes only Type and Name, so attributes that differ only in FriendlyName or Values hash
        /// alike, which still agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(new List<object> { Type, Name });
        }

        /// <summary>
        /// Orders ordinally by Type, then Name, then FriendlyName; after that, fewer values sort
        /// first, and equal-length value lists are compared element by element in sorted order.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as EntityAttribute;

            var type = string.Compare(Type, other?.Type, StringComparison.Ordinal);
            var name = string.Compare(Name, other?.Name, StringComparison.Ordinal);
            var friendlyName = string.Compare(FriendlyName, other?.FriendlyName, StringComparison.Ordinal);
            
            if (type != 0)
            {
                return type;
            }
            
            if (name != 0)
            {
                return name;
            }
            
            if (friendlyName != 0)
            {
                return friendlyName;
            }

            // A shorter list sorts first whatever its contents, so ["z"] precedes ["a","b"].
            if (Values.Count < other?.Values.Count)
            {
                return -1;
            }

            if (Values.Count > other?.Values.Count)
            {
                return 1;
            }

            // Both sides are sorted before pairing, so list order never affects the result; for
            // example, ["b","a"] against ["a","c"] pairs a with a (0), then b with c, which gives
            // a negative result.
            using (var samlEntityAttributeValue = Values.OrderBy(e => e).GetEnumerator())
            using (IEnumerator<EntityAttributeValue> otherSamlEntityAttributeValue = other == null ? null : other.Values.OrderBy(e => e).GetEnumerator())
            {
                while (samlEntityAttributeValue.MoveNext())
                {
                    // The return value is not checked; the equal counts established above keep
                    // this enumerator in step with the first one.
                    otherSamlEntityAttributeValue.MoveNext();
                    int result = samlEntityAttributeValue.Current.CompareTo(otherSamlEntityAttributeValue.Current);
                    if (result != 0) return result;
                }
            }
            return 0;
        }
    }

    public class EntityAttributeValue : IComparable
    {
        public string Value { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is EntityAttributeValue samlEntityAttributeValueMetadata))
            {
                return false;
            }

            return (Value == samlEntityAttributeValueMetadata.Value);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(new List<object> { Value });
        }

        /// <summary>
        /// Plain ordinal comparison of the text: "B" sorts before "a" because uppercase ASCII
        /// letters have lower UTF-16 code values, and a null Value sorts before any string.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as EntityAttributeValue;

            return string.Compare(Value, other?.Value, StringComparison.Ordinal);
        }
    }

    public class MduiExtension : IComparable
    {
        public string Element { get; set; }

        public string Language { get; set; }

        public string Value { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is MduiExtension samlMduiElementMetadata))
            {
                return false;
            }

            return (Element == samlMduiElementMetadata.Element) &&
                   (Language == samlMduiElementMetadata.Language) &&
                   (Value == samlMduiElementMetadata.Value);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(new List<object> { Element, Language, Value });
        }

        /// <summary>
        /// Orders by Value, then Language, then Element, all ordinally; for example, two entries
        /// with Value "x" and languages "de" and "en" put "de" first.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as MduiExtension;

            var value = string.Compare(Value, other?.Value, StringComparison.Ordinal);
            var language = string.Compare(Language, other?.Language, StringComparison.Ordinal);
            var element = string.Compare(Element, other?.Element, StringComparison.Ordinal);

            if (value != 0)
            {
                return value;
            }

            if (language != 0)
            {
                return language;
            }

            return element;
        }
    }
}
