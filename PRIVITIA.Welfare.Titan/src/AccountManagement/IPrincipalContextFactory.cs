/*
 * Builds a principal context from the same six settings that the library's PrincipalContext
 * constructor takes, credentials included.
 */
using System.DirectoryServices.AccountManagement;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public interface IPrincipalContextFactory
    {
        IPrincipalContext CreatePrinicipalContext(ContextType contextType, string name, string container,
            ContextOptions options, string userName, string password);
    }
}
