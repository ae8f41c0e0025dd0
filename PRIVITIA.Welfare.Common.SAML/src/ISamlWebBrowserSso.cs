/*
 * Declares the single sign-on and logout entry point: the IdP endpoint addresses for each binding,
 * checks for which bindings are available, and factories for authentication and logout requests
 * for POST or redirect. It also declares building a logout response to a received request, and
 * loading a base64 authentication response with chosen verification flags. SamlAssertion exposes
 * an assertion, or null.
 */
namespace PRIVITIA.Welfare.Common.SAML;

using System.Collections.Generic;
using PRIVITIA.Welfare.Common.SAML.Entities;

/// <summary>
/// Interface to SamlWebBrowserSso
/// </summary>
public interface ISamlWebBrowserSso
{
    string HttpPostAddress { get; }

    string HttpRedirectAddress { get; }

    string HttpPostRequestLogoutAddress { get; }

    string HttpRedirectRequestLogoutAddress { get; }

    string HttpPostResponseLogoutAddress { get; }

    string HttpRedirectResponseLogoutAddress { get; }

    SamlAssertion? SamlAssertion { get; }

    bool HasPostBinding();

    bool HasRedirectBinding();

    bool HasLogoutPostBinding();

    bool HasLogoutRedirectBinding();

    SamlLogoutRequest CreateSamlPostLogoutRequest(Dictionary<string, string> userInfo);

    SamlLogoutRequest CreateSamlRedirectLogoutRequest(Dictionary<string, string> userInfo);

    SamlAuthnRequest CreateSamlPostAuthnRequest(bool? force);

    SamlAuthnRequest CreateSamlRedirectAuthnRequest(bool? force);

    SamlLogoutResponse GetSamlPostLogoutResponse(SamlLogoutRequest? samlLogoutRequest);

    void LoadSamlAuthnResponse(string samlResponseb64, SamlResponseVerification verification);
}
