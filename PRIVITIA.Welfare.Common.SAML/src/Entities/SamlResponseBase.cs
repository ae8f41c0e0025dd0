namespace PRIVITIA.Welfare.Common.SAML.Entities;

public abstract class SamlResponseBase : SamlDocBase
{
    public abstract string InResponseTo { get; }

    protected SamlResponseBase(bool incluedeKeyInfo) : base(incluedeKeyInfo)
    {
    }
    public override string Type => "SAMLResponse";
}
