namespace PRIVITIA.Welfare.Common.SAML.Entities;

/// <summary>
/// Enum for SamlBinding
/// </summary>
public enum SamlBinding
{
    Post,
    Redirect
}
