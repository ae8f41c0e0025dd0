/*
 * Reads licensed features from configuration and creates web-service gateways for features that
 * have an address. ListLicensedFeatures lazily maps each item under "Common.Features". It keeps
 * only those whose "Common.FeatureConfiguration.<name>" section exists and is marked Licensed, and
 * splits each name into a system and a display name. CreateFeatureWSForFeature gives the feature's
 * address to a FeatureWsGateway together with an execution context built for _userId. That context
 * carries an identity key cached in the instance and requested again from the identity provider
 * only when it is empty or past its expiry.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using WE.Deploy.Gateways;
using Feature = PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models.Feature;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    class FeatureGateway : IFeatureGateway
    {
        private const string AccessDomainId = "Houston";

        private readonly string _userId;
        private readonly IConfigurationReader2 _reader;

        /// <summary>
        /// Cached identity key and its UTC expiry, shared across CreateExecutionContext calls on
        /// this instance.
        /// </summary>
        private string _identityKey;
        private DateTime _identityKeyExpireOn;

        public FeatureGateway(string userId, IConfigurationReader2 reader)
        {
            _userId = userId;
            _reader = reader;
        }

        public IEnumerable<Feature> ListLicensedFeatures()
        {
            if (_reader == null)
            {
                throw new InvalidOperationException("Reader is not set");
            }
            if (!_reader.ContainsKey("Common.Features"))
            {
                return Enumerable.Empty<Feature>();
            }

            return _reader["Common.Features"].Select(Map).Where(feature => feature != null);
        }

        public IFeatureWS CreateFeatureWSForFeature(Feature feature)
        {
            if (feature == null)
            {
                throw new ArgumentNullException("feature");
            }
            // Uri is null when the feature has no readable Address setting; see GetServiceUri.
            if (feature.Uri == null)
            {
                throw new ArgumentException(string.Format("feature {0} does not support IFeatureWS", feature.Name));
            }

            return CreateService(feature.Uri);
        }

        private Feature Map(IConfigurationItem item)
        {
            var configuration = string.Format("Common.FeatureConfiguration.{0}", item.Name);
            bool licensed;
            // A feature is kept only if its configuration section exists, its Licensed value can
            // be read, and that value is true; every other item maps to null and is filtered out.
            if (_reader.ContainsKey(configuration) && _reader.TryGetBool(string.Format("{0}.Licensed", configuration), out licensed) && licensed)
            {
                string description;
                _reader.TryGetString(string.Format("{0}.Description", configuration), out description);

                // After the country prefix is removed, the name is split at the first underscore.
                // "SE_Care_Planning" becomes ["Care", "Planning"], giving System "Care" and Name
                // "Planning"; "Alarm" gives Name "Alarm" and System "Unknown".
                var descriptionParts = StripCountryFromName(item.Name).Split(new char[] { '_' }, 2);
                return new Feature()
                {
                    Id = item.Name,
                    Name = descriptionParts.Length == 1 ? descriptionParts[0] : descriptionParts[1],
                    Description = description ?? string.Empty,
                    Enabled = item.GetBool(),
                    System = descriptionParts.Length == 1 ? "Unknown" : descriptionParts[0],
                    Uri = GetServiceUri(item.Name),
                };
            }
            else
            {
                return null;
            }
        }

        private static string StripCountryFromName(string name)
        {
            if (name.StartsWith("SE_", StringComparison.InvariantCultureIgnoreCase) ||
                name.StartsWith("FI_", StringComparison.InvariantCultureIgnoreCase) ||
                name.StartsWith("NO_", StringComparison.InvariantCultureIgnoreCase))
            {
                return name.Substring(3);
            }
            return name;
        }

        private Uri GetServiceUri(string featureId)
        {
            Uri uri;
            var configuration = string.Format("Common.FeatureConfiguration.{0}.Address", featureId);
            if (!_reader.TryReadUri(configuration, out uri))
            {
                return null;
            }
            return uri;
        }

        private IFeatureWS CreateService(Uri uri)
        {
            return new FeatureWsGateway(CreateExecutionContext(), uri);
        }

        private ExecutionContext CreateExecutionContext()
        {
            var identity = new Dictionary<string, string>();
            identity["Domain"] = AccessDomainId;
            identity["PersonId"] = _userId;
            identity["Roles"] = "FeatureAdministrator";

            var domain = ConfigurationManager.SystemDomain;
            // A new key is requested only when none is cached or the cached one has expired.
            if (string.IsNullOrEmpty(_identityKey) || DateTime.UtcNow > _identityKeyExpireOn)
            {
                var idpUri = _reader.ReadUri("Common.Web.IDP.IdentityProviderUri");
                var factory = new IdentityFactory(domain.DomainId);
                _identityKey = factory.CreateIdentity(idpUri.ToString(), identity);
            }
            identity["Common.Welfare.IdentityKey"] = _identityKey;
            // The expiry moves forward on every call, even when the cached key was reused: with
            // the default 3600 seconds, calls at minute 0 and minute 45 keep the key until minute
            // 105.
            _identityKeyExpireOn = DateTime.UtcNow.AddSeconds(IdentityKeyExpirationInSeconds);

            var principal = new GenericPrincipal(new GenericIdentity(_userId), new[] { "FeatureAdministrator" });
            // The same fixed culture is passed for both culture arguments.
            var culture = new CultureInfo("en-GB");
            return new ExecutionContext(domain, principal, culture, culture, "", identity);
        }

        /// <summary>
        /// Lifetime of the cached identity key: the configured sliding expiration if present,
        /// otherwise 3600 seconds.
        /// </summary>
        private int IdentityKeyExpirationInSeconds
        {
            get
            {
                if (_reader.ContainsKey("Common.Web.IDP.IP.SlidingExpirationTimeOnPrincipalInSeconds"))
                {
                    return _reader.ReadInt("Common.Web.IDP.IP.SlidingExpirationTimeOnPrincipalInSeconds");
                }
                return 3600;
            }
        }
    }
}
