/*
 * Wraps a principal context. The read-only properties echo its connection settings. The lookup
 * methods, named after the FindByIdentity search of the account management library, return
 * principals as the interfaces of this namespace. The context is disposable, so callers own its
 * lifetime.
 */
using System;
using System.DirectoryServices.AccountManagement;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public interface IPrincipalContext : IDisposable
    {
        string ConnectedServer { get; }
        string Container { get; }
        ContextType ContextType { get; }
        string Name { get; }
        ContextOptions Options { get; }
        string UserName { get; }

        IUserPrincipal CreateUserPrincipal();
        IGroupPrincipal GroupPrincipal_FindByIdentity(string identityValue);
        IUserPrincipal UserPrincipal_FindByIdentity(string identityValue);

        IUserPrincipal UserPrincipal_FindByIdentity(IdentityType identityType,
            string identityValue);
    }
}
