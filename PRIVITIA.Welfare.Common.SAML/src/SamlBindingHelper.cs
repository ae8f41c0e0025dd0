/*
 * Chooses the exchange style, HTTP-POST or HTTP-Redirect, for a login or a logout by weighing an
 * app setting against what the provider's sso object reports it supports. The preferred style wins
 * when it is offered, the other is the fallback, and None comes back when neither is available.
 */
using System;
using System.Configuration;

namespace PRIVITIA.Welfare.Common.SAML
{
	public class SamlBindingHelper
	{
		public enum HttpBindingType
		{
			Authn,
			Logout
		}

		public enum HttpSamlBinding
		{
			Post,
			Redirect,
			None,
		}

		public static HttpSamlBinding GetBindingToUse(HttpBindingType bindingType, ISamlWebBrowserSso sso)
		{
			var key = bindingType == HttpBindingType.Authn ? "PreferredAuthnBinding" : "PreferredLogoutBinding";
			// A missing setting reads as empty, so POST is tried first unless the value is
			// "redirect" in any letter case.
			bool preferredBindingRedirect = (ConfigurationManager.AppSettings[key] ?? "").Equals("redirect", StringComparison.InvariantCultureIgnoreCase);

			if (bindingType == HttpBindingType.Authn)
			{
				if (preferredBindingRedirect)
				{
					if (sso.HasRedirectBinding()) return HttpSamlBinding.Redirect;
					if (sso.HasPostBinding()) return HttpSamlBinding.Post;
					return HttpSamlBinding.None;
				}

				if (sso.HasPostBinding()) return HttpSamlBinding.Post;
				if (sso.HasRedirectBinding()) return HttpSamlBinding.Redirect;
				return HttpSamlBinding.None;
			}

			// Only logout reaches here; the fallback order is the same but uses the
			// logout-specific support checks.
			if (preferredBindingRedirect)
			{
				if (sso.HasLogoutRedirectBinding()) return HttpSamlBinding.Redirect;
				if (sso.HasLogoutPostBinding()) return HttpSamlBinding.Post;
				return HttpSamlBinding.None;
			}

			if (sso.HasLogoutPostBinding()) return HttpSamlBinding.Post;
			if (sso.HasLogoutRedirectBinding()) return HttpSamlBinding.Redirect;

			return HttpSamlBinding.None;
		}
	}
}
