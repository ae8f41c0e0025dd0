/*
 * Issues access tokens for the ambient execution context, which the default
 * ExecutionContextProvider reads from ExecutionContextLocator. Each Get fetches the current
 * context, builds a CreateAccessTokenRequest through the base class, and calls CreateAccessToken
 * on the token service resolved for that context's domain. The lifetime used in the request can
 * also be read through the IProvider<TimeSpan> view. The many constructors only fill in defaults:
 * a new ExecutionContextProvider, a new TokenServiceProvider, DefaultPropertiesProvider and
 * constant lambdas. Every chain ends in the last constructor, which hands the delegates to the
 * base class.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;
using System;

namespace WE.Api.Client.Providers.AccessToken
{
    public class AccessTokenProvider :
        BaseAccessTokenProvider,
        IAccessTokenProvider,
        IProvider<TimeSpan>
    {
        #region Private Fields

        private IProvider<IExecutionContext> _contextProvider;

        #endregion

        #region Constructors

        /// <summary>
        /// Default context and token service; chains through the constant overload, so the token
        /// properties are the context's own properties.
        /// </summary>
        public AccessTokenProvider(
            string clientId,
            TimeSpan lifetime,
            string scope = default(string))
            : this(
                  new ExecutionContextProvider(),
                  new TokenServiceProvider(),
                  clientId,
                  lifetime,
                  scope)
        { }

        /// <summary>
        /// Custom properties with the ambient context. It goes through the overload that replaces a
        /// null scope with an empty string.
        /// </summary>
        public AccessTokenProvider(
            string clientId,
            TimeSpan lifetime,
            Func<IExecutionContext, System.Collections.Generic.IDictionary<string, string>> propertiesProvider,
            string scope = default(string))
            : this(
                  new ExecutionContextProvider(),
                  new TokenServiceProvider(),
                  (context) => clientId,
                  lifetime,
                  propertiesProvider,
                  scope)
        { }

        /// <summary>
        /// Custom context source with the default token service and the context's own properties.
        /// </summary>
        public AccessTokenProvider(
            IProvider<IExecutionContext> contextProvider,
            string clientId,
            TimeSpan lifetime,
            string scope = default(string))
            : this(
                  contextProvider,
                  new TokenServiceProvider(),
                  clientId,
                  lifetime,
                  scope)
        { }

        /// <summary>
        /// Custom context source plus custom properties, for example JwtPropertiesProvider to
        /// rename context keys to claim names.
        /// </summary>
        public AccessTokenProvider(
            IProvider<IExecutionContext> contextProvider,
            string clientId,
            TimeSpan lifetime,
            Func<IExecutionContext, System.Collections.Generic.IDictionary<string, string>> properties,
            string scope = default(string))
            : this(
                  contextProvider,
                  new TokenServiceProvider(),
                  (context) => clientId,
                  lifetime,
                  properties,
                  scope)
        { }

        /// <summary>
        /// Custom token service with the ambient context.
        /// </summary>
        public AccessTokenProvider(
            IProvider<ITokenService, IConfigurationDomain> tokenServiceProvider,
            string clientId,
            TimeSpan lifetime,
            string scope = default(string))
            : this(
                  new ExecutionContextProvider(),
                  tokenServiceProvider,
                  clientId,
                  lifetime,
                  scope)
        { }

        /// <summary>
        /// Turns each constant into a lambda that ignores its context argument, so clientId,
        /// lifetime and scope are the same for every call.
        /// </summary>
        public AccessTokenProvider(
            IProvider<IExecutionContext> contextProvider,
            IProvider<ITokenService, IConfigurationDomain> tokenServiceProvider,
            string clientId,
            TimeSpan lifetime,
            string scope = default(string))
            : this(
                  contextProvider,
                  tokenServiceProvider,
                  (context) => clientId,
                  (context) => lifetime,
                  DefaultPropertiesProvider,
                  (context) => scope)
        { }

        /// <summary>
        /// Only the client id varies with the context; lifetime and scope stay constant.
        /// </summary>
        public AccessTokenProvider(
            IProvider<IExecutionContext> contextProvider,
            IProvider<ITokenService, IConfigurationDomain> tokenServiceProvider,
            Func<IExecutionContext, string> clientIdProvider,
            TimeSpan lifetime,
            string scope = default(string))
            : this(
                  contextProvider,
                  tokenServiceProvider,
                  clientIdProvider,
                  (context) => lifetime,
                  DefaultPropertiesProvider,
                  (context) => scope)
        { }

        /// <summary>
        /// The scope lambda maps null to an empty string, so GetTokenScope never yields null on
        /// this path.
        /// </summary>
        public AccessTokenProvider(
            IProvider<IExecutionContext> contextProvider,
            IProvider<ITokenService, IConfigurationDomain> tokenServiceProvider,
            Func<IExecutionContext, string> clientIdProvider,
            TimeSpan lifetime,
            Func<IExecutionContext, System.Collections.Generic.IDictionary<string, string>> propertiesProvider,
            string scope = default(string))
            : this(
                  contextProvider,
                  tokenServiceProvider,
                  clientIdProvider,
                  (context) => lifetime,
                  propertiesProvider,
                  (context) => scope ?? string.Empty)
        { }

        /// <summary>
        /// Delegate-based overload that uses the context's own properties; a null scopeProvider
        /// becomes an empty-scope delegate in the base constructor.
        /// </summary>
        public AccessTokenProvider(
            IProvider<IExecutionContext> contextProvider,
            IProvider<ITokenService, IConfigurationDomain> tokenServiceProvider,
            Func<IExecutionContext, string> clientIdProvider,
            Func<IExecutionContext, TimeSpan> lifetimeProvider,
            Func<IExecutionContext, string> scopeProvider = null)
            : this(contextProvider, tokenServiceProvider, clientIdProvider, lifetimeProvider, DefaultPropertiesProvider, scopeProvider)
        {
        }

        public AccessTokenProvider(
            IProvider<IExecutionContext> contextProvider,
            IProvider<ITokenService, IConfigurationDomain> tokenServiceProvider,
            Func<IExecutionContext, string> clientIdProvider,
            Func<IExecutionContext, TimeSpan> lifetimeProvider,
            Func<IExecutionContext, System.Collections.Generic.IDictionary<string, string>> propertiesProvider,
            Func<IExecutionContext, string> scopeProvider = default(Func<IExecutionContext, string>))
            : base(tokenServiceProvider, clientIdProvider, lifetimeProvider, propertiesProvider, scopeProvider)
        {
            // Both Get methods call the context provider on every use, so a missing provider is
            // rejected here rather than on the first token request.
            _contextProvider = contextProvider ?? throw new ArgumentNullException(nameof(contextProvider));
        }

        #endregion

        #region IAccessTokenProvider Implementation

        /// <summary>
        /// Reads the context freshly on each call, so a token always reflects the context current
        /// at call time. A null context yields an empty string.
        /// </summary>
        string IAccessTokenProvider.Get()
        {
            var context = _contextProvider.Get();
            if (context == null)
            {
                return string.Empty;
            }
            var request = CreateAccessTokenRequest(context);
            return _tokenServiceProvider.Get(context.CurrentDomain).CreateAccessToken(request).AccessToken;
        }
        /// <summary>
        /// A null context is still passed to the lifetime delegate.
        /// </summary>
        TimeSpan IProvider<TimeSpan>.Get()
        {
            var context = _contextProvider.Get();
            return _lifetimeProvider.Invoke(context);
        }

        #endregion
    }
}
