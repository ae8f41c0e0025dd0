/*
 * Declares what every SAML request or response document exposes: its form-field type, ID, issue
 * time and user info. It also declares building its XML and wrapping that XML for HTTP-POST or
 * signed redirect delivery.
 */
namespace PRIVITIA.Welfare.Common.SAML.Entities;

using System;
using System.Collections.Generic;
using System.Xml;


/// <summary>
/// Interface to SamlDocBase
/// </summary>
public interface ISamlDocBase
{
    string Type { get; }
    string Id { get; }
    DateTime IssueInstant { get; }
    Dictionary<string, string> UserInfo { get; }
    /// <summary>
    /// When sign is true, the returned document carries an XML signature.
    /// </summary>
    XmlDocument GetXml(string serviceUri, bool force, bool sign);
    byte[] GetCompressedXml(string serviceUri, bool force);

    string CreateSamlAuthnDoc(bool forced, string httpPostAddress, string relayState);

    string CreateSamlUrl(string httpAddress, SamlSpMetadataConfig samlSpMetadataConfig, ICertStore certStore, string relayState);
}
