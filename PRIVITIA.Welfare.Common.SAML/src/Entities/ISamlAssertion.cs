/*
 * Declares read access to a SAML assertion: attribute values by friendly name, the subject's
 * value, NameID, session index and authentication type.
 */
namespace PRIVITIA.Welfare.Common.SAML.Entities;

using SAML2.Assertions;

/// <summary>
/// Interface to SAMLAssertion
/// </summary>
public interface ISamlAssertion
{
    string? GetUserInfo(string attributeFriendlyName);

    string? GetUserInfoFromSubject();

    NameIDType? NameId { get; }

    string? SessionIndex { get; }

    bool TryGetAuthenticationType(out string? authenticationType);
}
