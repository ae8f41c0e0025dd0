/*
 * Holds five string settings from a federation profile and compares them by value; Create looks up
 * the profile through SamlConfigurationHelper and returns its SamlUserResponseAttributes object as
 * stored there.
 */
using System.Collections.Generic;
using System.Globalization;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.DataEncoding;

namespace PRIVITIA.Welfare.Common.SAML
{
    public class SamlUserResponseAttributes
    {
        public string Actor { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PersonId { get; set; }

        public string IdSource { get; set; }

        /// <summary>
        /// Passes null for both the configuration manager and the runtime context.
        /// </summary>
        public static SamlUserResponseAttributes Create(string domainId, string federationProfile)
        {
            return Create(domainId, federationProfile, null, null);
        }

        /// <summary>
        /// A null configurationManager falls back to ConfigurationManager.Instance before a reader
        /// is requested; the returned object comes from the profile lookup, not from that reader.
        /// </summary>
        public static SamlUserResponseAttributes Create(string domainId, string federationProfile, IConfigurationManager configurationManager, RuntimeContext runtimeContext = null)
        {
            var serializer = new ConfigurationSerializer2(ConfigurationManager.Instance, domainId);
            configurationManager = configurationManager ?? ConfigurationManager.Instance;
            var reader = configurationManager.GetReader(domainId, (CultureInfo)null);
            return SamlConfigurationHelper.GetFederationProfile(domainId, federationProfile).SamlUserResponseAttributes;
        }

        /// <summary>
        /// Equal only when all five strings match under ordinal ==, with two nulls counting as
        /// equal; GetHashCode hashes the same five fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SamlUserResponseAttributes samlUserResponseAttributes))
            {
                return false;
            }

            return (Actor == samlUserResponseAttributes.Actor) &&
                   (FirstName == samlUserResponseAttributes.FirstName) &&
                   (LastName == samlUserResponseAttributes.LastName) &&
                   (PersonId == samlUserResponseAttributes.PersonId) &&
                   (IdSource == samlUserResponseAttributes.IdSource);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(new List<object> { Actor, FirstName, LastName, PersonId, IdSource });
        }
    }
}
