/*
 * Membership set on a group that takes only user principals for add, remove and contains checks.
 */
namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public interface IPrincipalCollection
    {
        void Add(IUserPrincipal userPrincipal);
        bool Remove(IUserPrincipal userPrincipal);
        bool Contains(IUserPrincipal userPrincipal);
    }
}
