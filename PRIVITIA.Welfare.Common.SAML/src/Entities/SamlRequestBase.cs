/*
 * Sets the form-field and query-parameter name of every request document to SAMLRequest.
 */
namespace PRIVITIA.Welfare.Common.SAML.Entities;

using System;
using System.Web;


/// <summary>
/// Abstract baseclass for Requests
/// </summary>
public abstract class SamlRequestBase : SamlDocBase
{
    protected SamlRequestBase(bool excludeKeyInfo)
        : base(excludeKeyInfo)
    {
    }

    public override string Type => "SAMLRequest";
}
