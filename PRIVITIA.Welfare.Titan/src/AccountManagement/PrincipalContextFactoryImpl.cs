/*
 * Creates a PrincipalContext from the given values unchanged and returns it wrapped; the wrapper
 * owns the context and disposes it in its own Dispose.
 */
using System.DirectoryServices.AccountManagement;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public class PrincipalContextFactoryImpl : IPrincipalContextFactory
    {
        public IPrincipalContext CreatePrinicipalContext(ContextType contextType, string name, string container,
            ContextOptions options, string userName, string password)
        {
            return new PrincipalContextImpl(new PrincipalContext(contextType, name, container, options, userName, password));
        }
    }
}
