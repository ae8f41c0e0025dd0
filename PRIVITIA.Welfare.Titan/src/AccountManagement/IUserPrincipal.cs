/*
 * User principal: the shared principal members plus user attributes, a nullable Enabled flag, a
 * security identifier wrapper, password setting and a searcher built from this user.
 */
using System;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public interface IUserPrincipal : IPrincipal, IDisposable
    {
        string GivenName { get; set; }
        string Surname { get; set; }
        string HomeDirectory { get; set; }
        string HomeDrive { get; set; }
        bool? Enabled { get; set; }
        bool PasswordNeverExpires { get; set; }
        ISecurityIdentifier Sid { get; }

        IPrincipalSearcher CreatePrincipalSearcher();
        void SetPassword(string newPassword);
    }
}
