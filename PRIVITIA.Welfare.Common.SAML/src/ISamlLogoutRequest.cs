/*
 * A SAML document that also exposes the logout session index it carries.
 */
namespace PRIVITIA.Welfare.Common.SAML;

using Welfare.Common.SAML.Entities;

public interface ISamlLogoutRequest : ISamlDocBase
{
    string SessionIndex { get; }
}
