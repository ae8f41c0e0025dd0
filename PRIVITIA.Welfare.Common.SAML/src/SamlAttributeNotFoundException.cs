/*
 * An exception type that carries only the message passed to the base Exception.
 */
using System;

namespace PRIVITIA.Welfare.Common.SAML
{
    public class SamlAttributeNotFoundException : Exception
    {
        public SamlAttributeNotFoundException(string description) : base(description) { }
    }
}
