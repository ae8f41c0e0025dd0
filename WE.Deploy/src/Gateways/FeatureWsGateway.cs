/*
 * Routes feature-management calls to a per-feature service endpoint and opens an authenticated
 * connection for each call. A URI lookup function, fixed at construction from configuration or a
 * single URI, maps a feature id to an address. Every operation resolves that address, opens a
 * disposable service handle, logs a debug line and forwards the call. The handle either reuses the
 * caller's context when it already carries a live administrator identity, or creates a temporary
 * identity that is removed again when the handle is disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.ServiceModel;

namespace WE.Deploy.Gateways
{
    public class FeatureWsGateway : IFeatureWsGateway, IFeatureWS
    {
        /// <summary>
        /// Granted to contexts built by CreateFeatureContext and checked by GetFeatureServiceHandle
        /// to decide whether the caller's context can be reused.
        /// </summary>
        private const string FeatureAdministratorRole = "FeatureAdministrator";
        /// <summary>
        /// Property name under which GetFeatureServiceHandle stores the key of a created identity
        /// and later looks for an existing one.
        /// </summary>
        private const string IdentityKeyContextKey = "Common.Welfare.IdentityKey";
        private readonly IExecutionContext _context;
        /// <summary>
        /// Maps a feature id to its endpoint, or to null when the feature has no configured
        /// address; set once by the constructor chain.
        /// </summary>
        private readonly Func<string, Uri> _getFeatureUriFunc;

        /// <summary>
        /// Constructor.
        /// </summary>
        public FeatureWsGateway(IExecutionContext context, IConfigurationReader2 reader = null)
            : this(context, GetFeatureUriFunc(reader))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FeatureWsGateway(IExecutionContext context, Uri featureUri)
            : this(context, GetFeatureUriFunc(featureUri))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FeatureWsGateway(string userId, Uri featureUri)
            : this(CreateFeatureContext(userId), GetFeatureUriFunc(featureUri))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private FeatureWsGateway(IExecutionContext context, Func<string, Uri> getFeatureUriFunc)
        {
            // All public constructors funnel here, so both fields are guaranteed non-null for
            // every later call.
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _getFeatureUriFunc = getFeatureUriFunc ?? throw new ArgumentNullException(nameof(getFeatureUriFunc));
        }

        public bool IsManaged(string featureId)
        {
            var featureUri = _getFeatureUriFunc(featureId);
            // A feature without an address is reported as unmanaged instead of raising an error,
            // unlike the other operations.
            if (featureUri is null)
            {
                return false;
            }
            // Disposing the handle at the end of the method also removes any temporary identity
            // created for this call.
            using var serviceHandle = GetFeatureServiceHandle(featureUri);
            CreateLog().ReportDebug($"Querying {featureUri} for {featureId} managability");
            return serviceHandle.Service.IsManagedFeature(featureId);
        }

        public FeatureDescription GetFeatureDescription(string featureId, string culture, string domainId = "")
        {
            var featureUri = _getFeatureUriFunc(featureId);
            if (featureUri is null)
            {
                // A null address means the feature has no configuration entry, or the gateway was
                // built with a null fixed URI.
                throw new ArgumentException($"{featureId} is not a service feature");
            }
            using var serviceHandle = GetFeatureServiceHandle(featureUri);
            CreateLog().ReportDebug($"Reading feature description for {featureId} from {featureUri}");
            return serviceHandle.Service.GetFeatureDescription(featureId, culture, domainId);
        }

        public FeatureValues GetFeatureValues(string domainId, string featureId, string identityKey)
        {
            var featureUri = _getFeatureUriFunc(featureId);
            if (featureUri is null)
            {
                throw new ArgumentException($"{featureId} is not a service feature");
            }
            using var serviceHandle = GetFeatureServiceHandle(featureUri);
            // Passing the domain makes the log entry use it, and CreateLog falls back to the
            // context's domain only when it is empty.
            CreateLog(domainId).ReportDebug($"Reading feature values for {featureId} from {featureUri}");
            return serviceHandle.Service.GetFeatureValues(domainId, featureId);
        }

        public FeatureValues GenerateFeatureValues(string domainId, string featureId, string identityKey)
        {
            var featureUri = _getFeatureUriFunc(featureId);
            if (featureUri is null)
            {
                throw new ArgumentException($"{featureId} is not a service feature");
            }
            using var serviceHandle = GetFeatureServiceHandle(featureUri);
            CreateLog(domainId).ReportDebug($"Generating feature values for {featureId} using {featureUri}");
            // Forwards to the service's GetFeatureValues; only the log text differs from the read
            // operation above.
            return serviceHandle.Service.GetFeatureValues(domainId, featureId);
        }

        public FeatureResult SetFeatureValues(string domainId, string featureId, string identityKey, FeatureValues values, string culture)
        {
            var featureUri = _getFeatureUriFunc(featureId);
            if (featureUri is null)
            {
                throw new ArgumentException($"{featureId} is not a service feature");
            }
            using var serviceHandle = GetFeatureServiceHandle(featureUri);
            CreateLog(domainId).ReportDebug($"Setting feature values for {featureId} using {featureUri}");
            return serviceHandle.Service.SetFeatureValues(domainId, featureId, values, culture);
        }

        public FeatureResult Activate(string domainId, string featureId, string identityKey, string culture)
        {
            var featureUri = _getFeatureUriFunc(featureId);
            if (featureUri is null)
            {
                throw new ArgumentException($"{featureId} is not a service feature");
            }
            using var serviceHandle = GetFeatureServiceHandle(featureUri);
            CreateLog(domainId).ReportDebug($"Activating feature {featureId} using {featureUri}");
            return serviceHandle.Service.ActivateFeature(domainId, featureId, culture);
        }

        public FeatureResult Deactivate(string domainId, string featureId, string identityKey, string culture)
        {
            var featureUri = _getFeatureUriFunc(featureId);
            if (featureUri is null)
            {
                throw new ArgumentException($"{featureId} is not a service feature");
            }
            using var serviceHandle = GetFeatureServiceHandle(featureUri);
            CreateLog(domainId).ReportDebug($"Deactivating feature {featureId} using {featureUri}");
            return serviceHandle.Service.DeactivateFeature(domainId, featureId, culture);
        }

        public FeatureResult RunOperationalWsInstallWithCredentials(string domainOrCustomer, string featureId, string source, string username, string password)
        {
            var featureUri = _getFeatureUriFunc(featureId);
            if (featureUri is null)
            {
                throw new ArgumentException($"{featureId} is not a service feature");
            }
            using var serviceHandle = GetFeatureServiceHandle(featureUri);
            CreateLog(domainOrCustomer).ReportDebug($"Running install with credentials for {featureId} using {featureUri}");
            // The credentials are passed through unchanged, and only the feature id and address
            // appear in the log text.
            return serviceHandle.Service.RunOperationalWsInstallWithCredentials(domainOrCustomer, featureId, source, username, password);
        }

        #region IFeatureWS Members

        /// <summary>
        /// The explicit interface members let this gateway stand in for a remote feature service;
        /// each forwards to the public method of the same purpose, passing an empty identity key
        /// where one is required.
        /// </summary>
        bool IFeatureWS.IsManagedFeature(string featureId)
        {
            return IsManaged(featureId);
        }

        FeatureResult IFeatureWS.ActivateFeature(string domainOrCustomer, string featureId, string culture)
        {
            return Activate(domainOrCustomer, featureId, string.Empty, culture);
        }

        FeatureResult IFeatureWS.DeactivateFeature(string domainOrCustomer, string featureId, string culture)
        {
            return Deactivate(domainOrCustomer, featureId, string.Empty, culture);
        }

        FeatureDescription IFeatureWS.GetFeatureDescription(string featureId, string culture, string domainId = null)
        {
            return GetFeatureDescription(featureId, culture, domainId);
        }

        FeatureValues IFeatureWS.GetFeatureValues(string domainOrCustomer, string featureId)
        {
            return GetFeatureValues(domainOrCustomer, featureId, string.Empty);
        }

        FeatureResult IFeatureWS.SetFeatureValues(string domainOrCustomer, string featureId, FeatureValues values, string culture)
        {
            return SetFeatureValues(domainOrCustomer, featureId, string.Empty, values, culture);
        }

        FeatureResult IFeatureWS.RunOperationalWsInstallWithCredentials(string domainOrCustomer, string featureId, string source, string username, string password)
        {
            return RunOperationalWsInstallWithCredentials(domainOrCustomer, featureId, source, username, password);
        }
        #endregion

        private static IExecutionContext CreateFeatureContext(string userId)
        {
            // Validated first, because the id becomes the identity name, the person and user ids,
            // and the principal.
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentException("User ID cannot be null or empty.", nameof(userId));
            }
            // The context always belongs to the system domain and carries the single administrator
            // role, so GetFeatureServiceHandle will accept it for reuse once an identity key is
            // added.
            var configurationDomain = ConfigurationManager.SystemDomain;
            var properties = new Dictionary<string, string>
            {
                ["Domain"] = configurationDomain.DomainId,
                ["PersonId"] = userId,
                ["UserId"] = userId,
                ["Roles"] = FeatureAdministratorRole
            };
            var principal = new GenericPrincipal(new GenericIdentity(userId), new[] { FeatureAdministratorRole });
            // An empty string is passed for the argument between the UI culture and the property
            // dictionary.
            return new ExecutionContext(configurationDomain, principal, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.CultureInfo.CurrentUICulture, string.Empty, properties);
        }

        private ISysLogBase CreateLog(string domainId = null)
        {
            // Both null and empty fall back to the current domain, so the public default of ""
            // behaves like an omitted domain.
            if (string.IsNullOrEmpty(domainId))
            {
                domainId = _context.CurrentDomain.DomainId;
            }
            return new SysLog("ServiceFeatureControl", domainId);
        }

        private IFeatureWS GetFeatureService(Uri uri, IExecutionContext context)
        {
            if (uri.AbsolutePath.EndsWith("api/V1/feature", StringComparison.OrdinalIgnoreCase) ||
                uri.AbsolutePath.EndsWith("api/V1/feature/", StringComparison.OrdinalIgnoreCase))
            {
                return new FeatureApiFacade(uri, context);
            }
            // Any other address gets a WCF-style channel whose binding follows the scheme: https
            // gets the secure binary binding, and everything else, including other schemes, gets
            // the plain HTTP one.
            if (uri.Scheme == Uri.UriSchemeHttps)
            {
                return new InternalLongRunningChannelFactory<BasicHttpsBinaryBinding>().CreateChannel<IFeatureWS>(uri.ToString(), context);
            }
            return new InternalLongRunningChannelFactory<BasicHttpBinaryBinding>().CreateChannel<IFeatureWS>(uri.ToString(), context);
        }

        /// <summary>
        /// Ties a temporary identity's lifetime to the service connection; without a factory and
        /// key it adds nothing beyond the base handle.
        /// </summary>
        private sealed class FeatureServiceHandle : ServiceHandle<IFeatureWS>
        {
            private readonly IdentityFactory _identityFactory;
            private readonly string _identityKey;
            private bool _disposed;

            public FeatureServiceHandle(IFeatureWS service, IdentityFactory identityFactory = null, string identityKey = null)
                : base(service)
            {
                _identityFactory = identityFactory;
                _identityKey = identityKey;
            }

            [SuppressMessage("Minor Code Smell", "S2953:Methods named \"Dispose\" should implement \"IDisposable.Dispose", Justification = "Appease the security gods")]
            protected override void Dispose(bool disposing)
            {
                // Repeated disposal is a no-op, so the identity is removed at most once.
                if (_disposed)
                {
                    return;
                }
                // Nothing is removed on the finalizer path (disposing false) or when no key was
                // recorded, as with a reused caller context.
                if (disposing && !string.IsNullOrEmpty(_identityKey))
                {
                    try
                    {
                        // Failures while removing the identity are swallowed, so base disposal
                        // still runs and closes the service.
                        _identityFactory?.RemoveIdentity(_identityKey);
                    }
                    // ReSharper disable once EmptyGeneralCatchClause
                    catch
                    {
                    }
                }
                _disposed = true;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Decides which context authenticates the call: the caller's own, or a freshly built
        /// administrator context with a new identity.
        /// </summary>
        private IServiceHandle<IFeatureWS> GetFeatureServiceHandle(Uri uri)
        {
            var systemDomain = ConfigurationManager.SystemDomain;
            var identityFactory = new IdentityFactory(systemDomain);
            // Reuse needs the system domain, the administrator role in the comma-separated Roles
            // property, a stored identity key, and an identity that still exists; if any check
            // fails, control falls through to create a new identity.
            if (_context.CurrentDomain.DomainId == systemDomain.DomainId && GetRoles(_context).Contains(FeatureAdministratorRole))
            {
                if (_context.Properties.TryGetValue(IdentityKeyContextKey, out var identityKey) && identityFactory.ExistsIdentity(identityKey))
                {
                    // The handle gets no factory or key, so disposing it leaves the caller's
                    // identity in place.
                    return new FeatureServiceHandle(GetFeatureService(uri, _context));
                }
            }

            // The new context is built from the current principal's name, so an empty name makes
            // CreateFeatureContext throw.
            var context = CreateFeatureContext(_context.CurrentPrincipal.Identity.Name);
            var sourceUri = ConfigurationManager.GetReader(systemDomain).ReadUri("Common.Web.IDP.IdentityProviderUri").ToString();
            // The identity is created against the configured identity provider address, using the
            // new context's properties.
            var key = identityFactory.CreateIdentity(sourceUri, context.Properties);
            // The key is stored in the context before the service is created, so the connection
            // built from this context can use it.
            context.Properties[IdentityKeyContextKey] = key;
            return new FeatureServiceHandle(GetFeatureService(uri, context), identityFactory, key);
        }

        /// <summary>
        /// Reads "Common.FeatureConfiguration.&lt;featureId&gt;.Address" and returns null rather
        /// than throwing when the key is absent or unreadable as a URI.
        /// </summary>
        private static Uri GetFeatureUri(string featureId, IConfigurationReader2 reader = null)
        {
            reader ??= ConfigurationManager.SystemDomain.GetReader();
            var key = $"Common.FeatureConfiguration.{featureId}.Address";
            if (reader.TryReadUri(key, out var value))
            {
                return value;
            }
            return null;
        }

        private static Func<string, Uri> GetFeatureUriFunc(IConfigurationReader2 reader = null)
        {
            // The reader is resolved once, when the function is built, so every later lookup uses
            // the same reader.
            reader ??= ConfigurationManager.SystemDomain.GetReader();
            return featureId => GetFeatureUri(featureId, reader);
        }

        private static Func<string, Uri> GetFeatureUriFunc(Uri featureUri)
        {
            // Ignores the feature id, so every feature resolves to the same endpoint, or to null
            // for all of them if the URI was null.
            return featureId => featureUri;
        }

        private static ISet<string> GetRoles(IExecutionContext context)
        {
            // A missing Roles property yields an empty set; entries are not trimmed, so "A,
            // FeatureAdministrator" gives " FeatureAdministrator" and fails the role check.
            context.Properties.TryGetValue("Roles", out var roles);
            roles ??= string.Empty;
            return new HashSet<string>(roles.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
