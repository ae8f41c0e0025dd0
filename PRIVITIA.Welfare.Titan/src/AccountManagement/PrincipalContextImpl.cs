/*
 * Wraps a PrincipalContext as IPrincipalContext: its properties pass through, and each lookup or
 * creation returns the found or new principal in a wrapper bound to this context. Disposing the
 * wrapper disposes the context.
 */
using System.DirectoryServices.AccountManagement;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public class PrincipalContextImpl : IPrincipalContext
    {
        private readonly PrincipalContext _principalContext;

        public string ConnectedServer
        {
            get { return _principalContext.ConnectedServer; }
        }

        public string Container
        {
            get { return _principalContext.Container; }
        }

        public ContextType ContextType
        {
            get { return _principalContext.ContextType; }
        }

        public string Name
        {
            get { return _principalContext.Name; }
        }

        public ContextOptions Options
        {
            get { return _principalContext.Options; }
        }

        public string UserName
        {
            get { return _principalContext.UserName; }
        }

        public PrincipalContextImpl(PrincipalContext principalContext)
        {
            _principalContext = principalContext;
        }

        public IUserPrincipal CreateUserPrincipal()
        {
            // The new UserPrincipal exists only in memory until Save is called on it.
            return new UserPrincipalImpl(new UserPrincipal(_principalContext));
        }

        public IGroupPrincipal GroupPrincipal_FindByIdentity(string identityValue)
        {
            // FindByIdentity returns null when no group matches; the wrapper is still returned,
            // with IsNull true.
            return new GroupPrincipalImpl(GroupPrincipal.FindByIdentity(_principalContext, identityValue));
        }

        public IUserPrincipal UserPrincipal_FindByIdentity(string identityValue)
        {
            return new UserPrincipalImpl(UserPrincipal.FindByIdentity(_principalContext, identityValue));
        }

        /// <summary>
        /// The identityType fixes how identityValue is matched, for example as a SamAccountName or
        /// a Sid, instead of trying each identity type.
        /// </summary>
        public IUserPrincipal UserPrincipal_FindByIdentity(IdentityType identityType, string identityValue)
        {
            return new UserPrincipalImpl(UserPrincipal.FindByIdentity(_principalContext, identityType, identityValue));
        }

        public void Dispose()
        {
            _principalContext.Dispose();
        }
    }
}
