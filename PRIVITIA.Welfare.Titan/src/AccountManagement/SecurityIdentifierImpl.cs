/*
 * Exposes a SecurityIdentifier through ISecurityIdentifier; its only behaviour is ToString, which
 * returns the wrapped identifier's own string form unchanged.
 */
using System.Security.Principal;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public class SecurityIdentifierImpl : ISecurityIdentifier
    {
        private readonly SecurityIdentifier _securityIdentifier;

        public SecurityIdentifierImpl(SecurityIdentifier securityIdentifier)
        {
            _securityIdentifier = securityIdentifier;
        }

        /// <summary>The SID in SDDL form, e.g. S-1-5-21-...</summary>
        public override string ToString()
        {
            return _securityIdentifier.ToString();
        }
    }
}
