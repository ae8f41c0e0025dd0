/*
 * Contract for directory account upkeep, where an account is named either by a TssIdpUser or by an
 * identity string, and many operations come in both forms. It covers creating, checking, reading
 * and deleting accounts and setting credentials and a terminal services profile. It also creates
 * and removes home directories and adds, removes and checks group membership, with a dedicated set
 * of methods for the large font group. Instances come from IUserHandlerFactory and are disposable.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Titan.AccountManagement;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public interface IUserHandler : IDisposable
    {
        bool UpdateUserCredentials(TssIdpUser tssIdpUser);
        HashSet<string> GetAccounts();
        bool AccountExist(TssIdpUser tssIdpUser);
        bool AccountExist(string identity);
        int CountAccountsInPrincipalContext();
        IUserPrincipal GetAccountInfo(string identityString);
        string CreateAccount(TssIdpUser tssIdpUser);
        bool SetTerminalServicesProfile(TssIdpUser tssIdpUser);
        bool AssignGroup(TssIdpUser tssIdpUser);
        /// <summary>
        /// Takes the security identifier as a string, such as the ToString of an IUserPrincipal
        /// Sid.
        /// </summary>
        void CreateHomeDirectory(TssIdpUser tssIdpUser, string sid);
        void DeleteHomeDirectory(TssIdpUser tssIdpUser);
        void DeleteHomeDirectory(string samAccountName);
        void DeleteHomeDirectory(string homeDirectoryRoot, string samAccountName);
        void DeleteDirectory(string directory);
        void DeleteAccount(TssIdpUser tssIdpUser);
        void DeleteAccount(string identity);

        void AddAdUserToLargeFontGroup(string identity);
        void AddAdUserToGroup(string identity, string group);
        void RemoveAdUserFromLargeFontGroup(string identity);
        void RemoveAdUserFromGroup(string identity, string group);
        bool MemberOfLargeFontGroup(string identity);
        bool MemberOfGroup(string identity, string group);
    }
}
