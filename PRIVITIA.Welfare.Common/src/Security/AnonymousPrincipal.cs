/*
 * The principal of a user who has not signed in: an identity without a name (not authenticated),
 * with the roles given.
 */
using System.Security.Principal;

namespace PRIVITIA.Welfare.Common.Security
{
    public class AnonymousPrincipal : GenericPrincipal
    {
        public AnonymousPrincipal()
            : this(new string[0])
        {
        }

        public AnonymousPrincipal(string[] roles)
            : base(new GenericIdentity(string.Empty), roles)
        {
        }
    }
}
