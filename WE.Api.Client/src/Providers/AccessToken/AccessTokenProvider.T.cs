/*
 * Issues access tokens for a caller-supplied call context of type T. The injected context provider
 * turns that value into an execution context. The base class then builds the token request from
 * per-context delegates and sends it to the token service resolved for the context's current
 * domain. The same T can also be turned into the token lifetime through the lifetime delegate. The
 * constructors chain from fixed values down to delegates, so every instance ends up with the full
 * delegate set.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;
using System;

namespace WE.Api.Client.Providers.AccessToken
{
    public class AccessTokenProvider<T> :
        BaseAccessTokenProvider,
        IAccessTokenProvider<T>,
        IProvider<TimeSpan, T>
    {
        #region Private Fields

        private IProvider<IExecutionContext, T> _contextProvider;

        #endregion

        #region Constructors

        /// <summary>
        /// Uses a new TokenServiceProvider and otherwise behaves like the overload below.
        /// </summary>
        public AccessTokenProvider(
            IProvider<IExecutionContext, T> contextProvider,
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
        /// Wraps the constants in lambdas that ignore the context and uses the context's own
        /// properties. A null scope is passed through as a lambda returning null, which
        /// CreateAccessTokenRequest later turns into an empty string.
        /// </summary>
        public AccessTokenProvider(
            IProvider<IExecutionContext, T> contextProvider,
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

        public AccessTokenProvider(
            IProvider<IExecutionContext, T> contextProvider,
            IProvider<ITokenService, IConfigurationDomain> tokenServiceProvider,
            Func<IExecutionContext, string> clientIdProvider,
            Func<IExecutionContext, TimeSpan> lifetimeProvider,
            Func<IExecutionContext, System.Collections.Generic.IDictionary<string, string>> propertiesProvider,
            Func<IExecutionContext, string> scopeProvider = default(Func<IExecutionContext, string>))
            : base(tokenServiceProvider, clientIdProvider, lifetimeProvider, propertiesProvider, scopeProvider)
        {
            _contextProvider = contextProvider;
        }

        #endregion

        #region IAccessTokenProvider Implementation

        /// <summary>
        /// With no execution context for the call context there is nothing to build a request from,
        /// so an empty string is returned and the token service is not called.
        /// </summary>
        string IAccessTokenProvider<T>.Get(T callContext)
        {
            var context = _contextProvider.Get(callContext);

            if (context == null)
            {
                return string.Empty;
            }
            var request = CreateAccessTokenRequest(context);
            return _tokenServiceProvider.Get(context.CurrentDomain).CreateAccessToken(request).AccessToken;
        }

        /// <summary>
        /// The context may be null here and is passed to the lifetime delegate unchanged; the
        /// constant-lambda overloads ignore it anyway.
        /// </summary>
        TimeSpan IProvider<TimeSpan, T>.Get(T callContext)
        {
            var context = _contextProvider.Get(callContext);
            return _lifetimeProvider.Invoke(context);
        }

        #endregion
    }
}
