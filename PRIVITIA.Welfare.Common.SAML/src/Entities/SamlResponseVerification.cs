namespace PRIVITIA.Welfare.Common.SAML.Entities;

using System;

/// <summary>
/// Enum for SamlResponseVerification
/// </summary>
[Flags]
public enum SamlResponseVerification
{
    Disabled = 0,

    /// <summary>
    /// The signing certificate is in the list of valid certificates
    /// </summary>
    Certificate = 1,

    /// <summary>
    /// Check the XML digital signature(s)
    /// </summary>
    Signature = 2,

    /// <summary>
    /// Don't check for request-ID's that we have already handled
    /// </summary>
    Replay = 4,

    /// <summary>
    /// Validate based on schema
    /// </summary>
    Schema = 8,

    /// <summary>
    /// Workarounds for IdPs known not to work
    /// </summary>
    Quirks = 16,

    /// <summary>
    /// Do all the checks, be proper SAML2-conformant
    /// </summary>
    Full = Certificate | Signature | Replay | Schema,
}
