/*
 * Holds the shared state and request-building logic for both access token providers. Client id,
 * lifetime, properties and scope are delegates evaluated against an execution context on each
 * request. The token service provider and lifetime delegate are protected because the derived Get
 * methods use them directly. Two static property providers are offered: the context's raw
 * properties, or those properties renamed to JWT claim names.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;
using System;
using System.Collections.Generic;

namespace WE.Api.Client.Providers.AccessToken
{
    public abstract class BaseAccessTokenProvider
    {
        #region Private Fields

        private readonly Func<IExecutionContext, string> _clientIdProvider;
        private readonly Func<IExecutionContext, System.Collections.Generic.IDictionary<string, string>> _propertiesProvider;
        private readonly Func<IExecutionContext, string> _scopeProvider;

        /// <summary>
        /// Keys absent from this table are dropped by JwtPropertiesProvider. ClientIpAddr and
        /// UserHostAddress both map to remote_ip_addr, so when both are present the one enumerated
        /// later overwrites the other.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> SecurityDefinitionToJwtClaimNameMapping =
          new System.Collections.Generic.Dictionary<string, string>()
          {
            { "Domain", "domain_id" },
            { "LastName", "family_name" },
            { "PersonName", "name" },
            { "FirstName", "given_name" },
            { "Common.Welfare.IdentityKey", "id_key" },
            { "AuthenticationType", "idp_method" },
            { "IpSessionId", "idp_sid" },
            { "LOA", "loa" },
            { "PersonId", "person_id" },
            { "ClientIpAddr", "remote_ip_addr" },
            { "UserHostAddress", "remote_ip_addr" },
            { "Actor", "sec_act" },
            { "UserId", "tss_user_id" }
          };

        #endregion

        #region Protected Fields

        protected readonly IProvider<ITokenService, IConfigurationDomain> _tokenServiceProvider;
        protected readonly Func<IExecutionContext, TimeSpan> _lifetimeProvider;

        #endregion

        #region Constructors

        public BaseAccessTokenProvider(
            IProvider<ITokenService, IConfigurationDomain> tokenServiceProvider,
            Func<IExecutionContext, string> clientIdProvider,
            Func<IExecutionContext, TimeSpan> lifetimeProvider,
            Func<IExecutionContext, System.Collections.Generic.IDictionary<string, string>> propertiesProvider,
            Func<IExecutionContext, string> scopeProvider = default(Func<IExecutionContext, string>))
        {
            // Client id, lifetime and properties are required; only scope has a fallback.
            _tokenServiceProvider = tokenServiceProvider ?? throw new ArgumentNullException(nameof(tokenServiceProvider));
            _clientIdProvider = clientIdProvider ?? throw new ArgumentNullException(nameof(clientIdProvider));
            _lifetimeProvider = lifetimeProvider ?? throw new ArgumentNullException(nameof(lifetimeProvider));
            _propertiesProvider = propertiesProvider ?? throw new ArgumentNullException(nameof(propertiesProvider));
            // A missing scope delegate becomes one that returns an empty string.
            _scopeProvider = scopeProvider ?? new Func<IExecutionContext, string>(_ => string.Empty);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns the context's own dictionary rather than a copy. A null context or null
        /// Properties gives a new empty dictionary.
        /// </summary>
        public static System.Collections.Generic.IDictionary<string, string> DefaultPropertiesProvider(IExecutionContext context)
        {
            return context?.Properties ?? new System.Collections.Generic.Dictionary<string, string>();
        }

        /// <summary>
        /// Builds a new dictionary keyed by claim name. For example, {FirstName: A, Foo: x} becomes
        /// {given_name: A}, because Foo has no mapping.
        /// </summary>
        public static System.Collections.Generic.IDictionary<string, string> JwtPropertiesProvider(IExecutionContext context)
        {
            var securityDefinition = DefaultPropertiesProvider(context);
            var jwtClaims = new System.Collections.Generic.Dictionary<string, string>();

            foreach (var kvp in securityDefinition)
            {
                if (SecurityDefinitionToJwtClaimNameMapping.TryGetValue(kvp.Key, out var jwtClaimName))
                {
                    jwtClaims[jwtClaimName] = kvp.Value;
                }
            }

            return jwtClaims;
        }

        protected virtual CreateAccessTokenRequest CreateAccessTokenRequest(IExecutionContext context)
        {
            // Reads context.CurrentDomain, so the context must be non-null; both Get paths check
            // this first. The properties are copied into a new dictionary so the request does not
            // share the provider's dictionary, and a null scope from an overridden GetTokenScope
            // becomes an empty string.
            return new CreateAccessTokenRequest()
            {
                ClientId = GetTokenClientId(context),
                DomainId = context.CurrentDomain.DomainId,
                Lifetime = GetTokenLifetime(context),
                Properties = new System.Collections.Generic.Dictionary<string, string>(GetTokenProperties(context)),
                Scope = GetTokenScope(context) ?? string.Empty
            };
        }

        /// <summary>
        /// The virtual Get* hooks let subclasses compute a field differently without replacing the
        /// delegates.
        /// </summary>
        protected virtual string GetTokenClientId(IExecutionContext context)
        {
            return _clientIdProvider.Invoke(context);
        }

        protected virtual TimeSpan GetTokenLifetime(IExecutionContext context)
        {
            return _lifetimeProvider.Invoke(context);
        }

        protected virtual System.Collections.Generic.IDictionary<string, string> GetTokenProperties(IExecutionContext context)
        {
            return _propertiesProvider.Invoke(context);
        }

        protected virtual string GetTokenScope(IExecutionContext context)
        {
            return _scopeProvider.Invoke(context);
        }

        #endregion
    }
}
