/*
 * Implements IUserHandler by forwarding each member to one wrapped UserHandler without adding
 * logic, so results, out values and exceptions are those of UserHandler. AdUserHelper calls
 * CreateAccount, SetTerminalServicesProfile, AssignGroup and CreateHomeDirectory on it in that
 * order, and passes the SID from CreateAccount into CreateHomeDirectory.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Titan.AccountManagement;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
	public class UserHandlerImpl : IUserHandler
	{
		/// <summary>
		/// Set once by the constructor, which does not check it for null.
		/// </summary>
		private readonly UserHandler _userHandler;

		public UserHandlerImpl(UserHandler userHandler)
		{
			_userHandler = userHandler;
		}

		/// <summary>
		/// Disposes the wrapped UserHandler, after which this wrapper cannot serve further calls.
		/// </summary>
		public void Dispose()
		{
			_userHandler.Dispose();
		}

		public bool UpdateUserCredentials(TssIdpUser tssIdpUser)
		{
			return _userHandler.UpdateUserCredentials(tssIdpUser);
		}

		public HashSet<string> GetAccounts()
		{
			return _userHandler.GetAccounts();
		}

		public bool AccountExist(TssIdpUser tssIdpUser)
		{
			return _userHandler.AccountExist(tssIdpUser);
		}

		public bool AccountExist(string identity)
		{
		   return _userHandler.AccountExist(identity);
		}

	  public int CountAccountsInPrincipalContext()
	  {
		 return _userHandler.CountAccountsInPrincipalContext();
	  }

	  public IUserPrincipal GetAccountInfo(string identityString)
		{
			return _userHandler.GetAccountInfo(identityString);
		}

		/// <summary>
		/// AdUserHelper uses the returned string as the account SID for CreateHomeDirectory.
		/// </summary>
		public string CreateAccount(TssIdpUser tssIdpUser)
		{
			return _userHandler.CreateAccount(tssIdpUser);
		}

		// Sätter terminal service profile path
		public bool SetTerminalServicesProfile(TssIdpUser tssIdpUser)
		{
			// AdUserHelper treats false as a failure and throws.
			return _userHandler.SetTerminalServicesProfile(tssIdpUser);
		}

		public bool AssignGroup(TssIdpUser tssIdpUser)
		{
			return _userHandler.AssignGroup(tssIdpUser);
		}

		// Skapar hemma katalogen för tss användaren
		public void CreateHomeDirectory(TssIdpUser tssIdpUser, string sid)
		{
			_userHandler.CreateHomeDirectory(tssIdpUser, sid);
		}

		// Tar bort användarens hemma katalog med allt innehåll
		public void DeleteHomeDirectory(TssIdpUser tssIdpUser)
		{
			_userHandler.DeleteHomeDirectory(tssIdpUser);
		}

		/// <summary>
		/// The overloads differ only in what identifies the directory: a TssIdpUser, a SAM account
		/// name, or a root path plus a SAM account name; each is passed on as given.
		/// </summary>
		public void DeleteHomeDirectory(string samAccountName)
		{
			_userHandler.DeleteHomeDirectory(samAccountName);
		}

		public void DeleteHomeDirectory(string homeDirectoryRoot, string samAccountName)
		{
			_userHandler.DeleteHomeDirectory(homeDirectoryRoot, samAccountName);
		}

		public void DeleteDirectory(string directory)
		{
			_userHandler.DeleteDirectory(directory);
		}

		// Tar bort tss användaren med allt som hört till användaren.
		public void DeleteAccount(TssIdpUser tssIdpUser)
		{
			_userHandler.DeleteAccount(tssIdpUser);
		}

		public void DeleteAccount(string identity)
		{
			_userHandler.DeleteAccount(identity);
		}

		/// <summary>
		/// The large-font methods are separate entry points from the generic group methods that
		/// take a group name; both kinds are forwarded unchanged.
		/// </summary>
		public void AddAdUserToLargeFontGroup(string identity)
		{
			_userHandler.AddAdUserToLargeFontGroup(identity);
		}

		public void AddAdUserToGroup(string identity, string group)
		{
			_userHandler.AddAdUserToGroup(identity, group);
		}

		public void RemoveAdUserFromLargeFontGroup(string identity)
		{
			_userHandler.RemoveAdUserFromLargeFontGroup(identity);
		}

		public void RemoveAdUserFromGroup(string identity, string group)
		{
			_userHandler.RemoveAdUserFromGroup(identity, group);
		}

		public bool MemberOfLargeFontGroup(string identity)
		{
			return _userHandler.MemberOfLargeFontGroup(identity);
		}

		public bool MemberOfGroup(string identity, string group)
		{
			return _userHandler.MemberOfGroup(identity, group);
		}
	}
}
