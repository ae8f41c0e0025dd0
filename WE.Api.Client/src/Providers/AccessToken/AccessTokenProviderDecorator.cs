/*
 * Wraps another IAccessTokenProvider and forwards token requests to it. Subclasses can intercept
 * tokens by overriding Get.
 */
using PRIVITIA.Welfare.Common.Interfaces;
using System;

namespace WE.Api.Client.Providers.AccessToken
{
    public class AccessTokenProviderDecorator :
        IAccessTokenProvider,
        IProvider<TimeSpan>
    {
        #region Private Fields

        private readonly IAccessTokenProvider _provider;

        #endregion

        #region Constructors

        public AccessTokenProviderDecorator(IAccessTokenProvider provider)
        {
            _provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Virtual so that derived decorators can change or cache the forwarded token.
        /// </summary>
        public virtual string Get()
        {
            return _provider.Get();
        }

        TimeSpan IProvider<TimeSpan>.Get()
        {
            // A wrapped provider that does not also expose a lifetime reports TimeSpan.Zero rather
            // than failing.
            return (_provider as IProvider<TimeSpan>)?.Get() ?? TimeSpan.Zero;
        }

        #endregion
    }
}
