/*
 * Adapts a PrincipalCollection to IPrincipalCollection: each method unwraps the user through
 * GetInternalRepresentation and passes it to the matching collection method.
 */
using System.DirectoryServices.AccountManagement;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public class PrincipalCollectionImpl : IPrincipalCollection
    {
        private readonly PrincipalCollection _principalCollection;

        public PrincipalCollectionImpl(PrincipalCollection principalCollection)
        {
            _principalCollection = principalCollection;
        }

        /// <summary>
        /// The argument must be a UserPrincipalImpl; any other IUserPrincipal implementation makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public void Add(IUserPrincipal userPrincipal)
        {
            _principalCollection.Add(((UserPrincipalImpl)userPrincipal).GetInternalRepresentation());
        }

        public bool Remove(IUserPrincipal userPrincipal)
        {
            return _principalCollection.Remove(((UserPrincipalImpl)userPrincipal).GetInternalRepresentation());
        }

        public bool Contains(IUserPrincipal userPrincipal)
        {
            return _principalCollection.Contains(((UserPrincipalImpl)userPrincipal).GetInternalRepresentation());
        }
    }
}
