/*
 * Wraps a GroupPrincipal as IGroupPrincipal, adding its member collection and disposal to what
 * PrincipalImpl offers.
 */
using System.DirectoryServices.AccountManagement;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public class GroupPrincipalImpl : PrincipalImpl, IGroupPrincipal
    {
        private readonly GroupPrincipal _groupPrincipal;

        public IPrincipalCollection Members
        {
            // Each read wraps the group's live Members collection anew, so changes go into this
            // group's collection and reach the directory on Save.
            get { return new PrincipalCollectionImpl(_groupPrincipal.Members); }
        }

        public GroupPrincipalImpl(GroupPrincipal groupPrincipal) : base(groupPrincipal)
        {
            _groupPrincipal = groupPrincipal;
        }

        public void Dispose()
        {
            if (_groupPrincipal != null)
            {
                _groupPrincipal.Dispose();
            }
        }
    }
}
