/*
 * Builds authorization headers from a fixed scheme and a lazily produced parameter, such as a
 * token from an access token provider. The generic variant passes a context value to the parameter
 * delegate. The parameter is computed anew on each Get, so each header carries the current value.
 */
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.Web;
using System;

namespace WE.Api.Client.Providers
{
    public class AuthorizationHeaderProvider :
        IProvider<IAuthorizationHeader>
    {
        #region Private Fields

        private readonly Func<string> _parameterProvider;
        private readonly string _scheme;

        #endregion

        #region Constructors

        public AuthorizationHeaderProvider(
            string scheme,
            Func<string> parameterProvider)
        {
            // The scheme is validated once here so that every header built later has one.
            if (string.IsNullOrEmpty(scheme))
                throw new ArgumentException(
                    "The scheme cannot be null or empty.", nameof(scheme));
            _scheme = scheme;
            // The parameter delegate is optional; without it, headers carry an empty parameter.
            _parameterProvider = parameterProvider;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Invokes the delegate on each call; a null delegate or a null result becomes an empty
        /// string.
        /// </summary>
        public virtual IAuthorizationHeader Get()
        {
            return new AuthorizationHeader(
                _scheme,
                _parameterProvider?.Invoke() ?? string.Empty);
        }

        #endregion
    }

    public class AuthorizationHeaderProvider<T> :
        IProvider<IAuthorizationHeader, T>
    {
        #region Private Fields

        private readonly Func<T, string> _parameterProvider;
        private readonly string _scheme;

        #endregion

        #region Constructors

        public AuthorizationHeaderProvider(
            string scheme,
            Func<T, string> parameterProvider)
        {
            if (string.IsNullOrEmpty(scheme))
                throw new ArgumentException(
                    "The scheme cannot be null or empty.", nameof(scheme));
            _scheme = scheme;
            _parameterProvider = parameterProvider;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Same as the non-generic Get, except the context is forwarded to the delegate.
        /// </summary>
        public virtual IAuthorizationHeader Get(
            T context)
        {
            return new AuthorizationHeader(
                _scheme,
                _parameterProvider?.Invoke(context) ?? string.Empty);
        }

        #endregion
    }
}
