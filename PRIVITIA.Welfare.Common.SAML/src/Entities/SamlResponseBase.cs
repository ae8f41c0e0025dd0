/*
 * Names response documents SAMLResponse and requires each one to expose the ID of the request it
 * answers.
 */
namespace PRIVITIA.Welfare.Common.SAML.Entities;

public abstract class SamlResponseBase : SamlDocBase
{
    public abstract string InResponseTo { get; }

    protected SamlResponseBase(bool excludeKeyInfo) : base(excludeKeyInfo)
    {
    }
    public override string Type => "SAMLResponse";
}
