using PRIVITIA.Welfare.Titan.AccountManagement;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Runtime.InteropServices;
using Exception = System.Exception;

namespace PRIVITIA.Welfare.Titan.Paas.Ad {
	/// <summary>
	/// The user handler.
	/// </summary>
	public class UserHandler : IDisposable {
		#region Fields
		private const string LargeFontGroupName = "CTX_PROD_Large_Fonts";
		protected IPrincipalContext UserOuPrincipalContext;
		protected IPrincipalContext CustomerMainOuPrincipalContext;
		protected IPrincipalContext RootOuPrincipalContext;

		/// <summary>
		/// The AD settings.
		/// </summary>
		protected AdSettings AdSettings;

		/// <summary>
		/// The provsioning version.
		/// </summary>
		protected string ProvsioningVersion;
		#endregion

		#region Constructors
		/// <summary>
		/// The user handler.
		/// </summary>
		/// <param name="handler">
		/// The handler.
		/// </param>
		public UserHandler(UserHandler handler) {
			UserOuPrincipalContext = handler.UserOuPrincipalContext;
			CustomerMainOuPrincipalContext = handler.CustomerMainOuPrincipalContext;
			RootOuPrincipalContext = handler.RootOuPrincipalContext;
			this.AdSettings = handler.AdSettings;
		}

		/// <summary>
		/// The user handler.
		/// </summary>
		/// <param name="adSettings">
		/// The AD settings.
		/// </param>
		/// <param name="principalContextFactory">
		/// </param>
		public UserHandler(AdSettings adSettings, IPrincipalContextFactory principalContextFactory) {
			Create(adSettings, principalContextFactory);
		}

		/// <summary>
		/// The user handler.
		/// </summary>
		/// <param name="adSettings">
		/// The AD settings.
		/// </param>
		public UserHandler(AdSettings adSettings) {
			Create(adSettings, new PrincipalContextFactoryImpl());
		}

		private void Create(AdSettings adSettings, IPrincipalContextFactory principalContextFactory) {
			var cOptions = ContextOptions.SimpleBind;

			string conString = adSettings.DnsConnectString;
			if (adSettings.DnsConnectType.Equals("secure", System.StringComparison.InvariantCultureIgnoreCase)) {
				cOptions = ContextOptions.SimpleBind | ContextOptions.SecureSocketLayer;
				conString += ":636";
			}

			try {
				this.UserOuPrincipalContext = principalContextFactory.CreatePrinicipalContext(ContextType.Domain,
					conString,
					adSettings.DomainContainer,
					cOptions,
					adSettings.User + "@" + adSettings.DnsConnectString,
					adSettings.Password);

				// Parent OU of the user OU.
				this.CustomerMainOuPrincipalContext =
					principalContextFactory.CreatePrinicipalContext(ContextType.Domain,
					conString,
					DomainContainer.GetParentOu(adSettings.DomainContainer),
					cOptions,
					adSettings.User + "@" + adSettings.DnsConnectString,
					adSettings.Password);

				RootOuPrincipalContext = principalContextFactory.CreatePrinicipalContext(
					ContextType.Domain,
					conString,
					DomainContainer.GetRootOu(adSettings.DomainContainer),
					cOptions,
					adSettings.User + "@" + adSettings.DnsConnectString,
					adSettings.Password);

				// Forca connect!
				var dummyRead = this.UserOuPrincipalContext.ConnectedServer;
				dummyRead = this.CustomerMainOuPrincipalContext.ConnectedServer;
				dummyRead = this.RootOuPrincipalContext.ConnectedServer;
			} catch {
				Dispose();
				throw;
			}
			this.AdSettings = adSettings;
		}
		#endregion

		#region Methods
		/// <summary>
		/// The dispose.
		/// </summary>
		public void Dispose() {
			if (this.UserOuPrincipalContext != null) {
				this.UserOuPrincipalContext.Dispose();
			}

			if (this.CustomerMainOuPrincipalContext != null) {
				this.CustomerMainOuPrincipalContext.Dispose();
			}

			if (this.RootOuPrincipalContext != null) {
				this.RootOuPrincipalContext.Dispose();
			}
		}

		/// <summary>
		/// The dispose ex.
		/// </summary>
		public void DisposeEx() {
			Dispose();
		}

		/// <summary>
		/// The update user credentials.
		/// </summary>
		/// <param name="tssIdpUser">
		/// The tss idp user.
		/// </param>
		/// <returns>
		/// The <see cref="bool"/>.
		/// </returns>
		public bool UpdateUserCredentials(TssIdpUser tssIdpUser) {
			using (var userPrincipal = this.UserOuPrincipalContext.UserPrincipal_FindByIdentity(
				IdentityType.SamAccountName, tssIdpUser.SamAccountName)) {
				if (userPrincipal.IsNull) {
					return false;
				}

				userPrincipal.SetPassword(tssIdpUser.Credentials.Password);
				userPrincipal.Save();
			}

			return true;
		}

		public HashSet<string> GetAccounts() {
			var hashset = new HashSet<string>();
			using (var principalSearcher =
					this.UserOuPrincipalContext.CreateUserPrincipal().CreatePrincipalSearcher()) {
				var principals = principalSearcher.FindAll();
				foreach (var principal in principals) {
					var user = principal.GetUnderlyingObject() as DirectoryEntry;
					if (user != null) {
						hashset.Add((string)user.Properties["samAccountName"].Value);
					}
				}
			}

			return hashset;
		}

		/// <summary>
		/// The account exist.
		/// </summary>
		/// <param name="tssIdpUser">
		/// The tss idp user.
		/// </param>
		/// <returns>
		/// True if "samAccountName" exist, otherwise false.
		/// </returns>
		public bool AccountExist(TssIdpUser tssIdpUser) {
			return AccountExist(tssIdpUser.SamAccountName);
		}

		/// <summary>
		/// The account exist.
		/// </summary>
		/// <param name="identity">
		/// The identity.
		/// </param>
		/// <returns>
		/// The <see cref="bool"/>.
		/// </returns>
		public bool AccountExist(string identity) {
			using (var userPrincipal =
				this.UserOuPrincipalContext.UserPrincipal_FindByIdentity(IdentityType.SamAccountName, identity)) {
				return !userPrincipal.IsNull;
			}
		}

		/// <summary>
		/// The count accounts in principal context.
		/// </summary>
		/// <returns>
		/// The <see cref="int"/>.
		/// </returns>
		public int CountAccountsInPrincipalContext() {
			using (var principalSearcher =
				this.UserOuPrincipalContext.CreateUserPrincipal().CreatePrincipalSearcher()) {
				var principals = principalSearcher.FindAll();
				return principals.Count();
			}
		}

		/// <summary>
		/// The get account info.
		/// </summary>
		/// <param name="identityString">
		/// The identity string.
		/// </param>
		/// <returns>
		/// The <see cref="IUserPrincipal"/>.
		/// </returns>
		public IUserPrincipal GetAccountInfo(string identityString) {
			return this.UserOuPrincipalContext.UserPrincipal_FindByIdentity(identityString);
		}

		private string CreateAccountInternal(TssIdpUser tssIdpUser, string extraName) {
			string cn = tssIdpUser.GivenName + " " + tssIdpUser.SurName;
			if (!string.IsNullOrEmpty(extraName)) {
				cn = cn + " " + extraName;
			}

			using (var userPrincipal = this.UserOuPrincipalContext.CreateUserPrincipal()) {
				userPrincipal.GivenName = tssIdpUser.GivenName;
				userPrincipal.Surname = tssIdpUser.SurName;
				userPrincipal.Name = cn;
				userPrincipal.DisplayName = cn;
				userPrincipal.SamAccountName = tssIdpUser.SamAccountName;
				userPrincipal.UserPrincipalName = tssIdpUser.UserPrincipalName;
				userPrincipal.HomeDirectory = this.AdSettings.HomeDirectoryRoot + tssIdpUser.SamAccountName;
				userPrincipal.HomeDrive = this.AdSettings.HomeDrive;
				userPrincipal.Enabled = true;
				userPrincipal.PasswordNeverExpires = true;
				userPrincipal.Save();
				return userPrincipal.Sid.ToString();
			}
		}

		/// <summary>
		/// The create account.
		/// </summary>
		/// <param name="tssIdpUser">
		/// The tss idp user.
		/// </param>
		/// <returns>
		/// Error message or user id string.
		/// </returns>
		public string CreateAccount(TssIdpUser tssIdpUser) {
			try {
				return CreateAccountInternal(tssIdpUser, "");
			} catch (Exception) {
				var rand = new System.Random();
				string extra = string.Format("{0}{1}",
					(char)rand.Next('A', 'Z' + 1),
					(char)rand.Next('A', 'Z' + 1));
				return CreateAccountInternal(tssIdpUser, extra);
			}
		}

		/// <summary>
		/// The set terminal services profile.
		/// </summary>
		/// <param name="tssIdpUser">
		/// The tss idp user.
		/// </param>
		/// <returns>
		/// The <see cref="bool"/>.
		/// </returns>
		public bool SetTerminalServicesProfile(TssIdpUser tssIdpUser) {
			using (var userPrincipal =
				this.UserOuPrincipalContext.UserPrincipal_FindByIdentity(IdentityType.SamAccountName,
					tssIdpUser.SamAccountName)) {
				var directoryEntry = (DirectoryEntry)userPrincipal.GetUnderlyingObject();
				try {
					directoryEntry.InvokeSet("TerminalServicesProfilePath", @"c:\mandatory");
					string company = tssIdpUser.TssId.StartsWith("bramezo", StringComparison.InvariantCultureIgnoreCase) ? "Bramezo" : this.AdSettings.Company;
					directoryEntry.InvokeSet("Company", company);
					directoryEntry.CommitChanges();
				} catch (COMException) {
					// Terminalserviceprofiled user is not supported on this platform.
					// Ok, continue. We will use hard coded home drive letter.
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Assign group for account.
		/// </summary>
		/// <param name="tssIdpUser">The user.</param>
		public bool AssignGroup(TssIdpUser tssIdpUser) {
			if (Convert.ToInt32(AdSettings.ProvisioningVersion) == 3) {
				return AssignGroupByGroupNameScheme(tssIdpUser);
			}
			throw new Exception("Unknown provisioning scheme");
		}

		/// <summary>
		/// The assing group by group name.
		/// </summary>
		/// <param name="tssIdpUser">
		/// The tss idp user.
		/// </param>
		private bool AssignGroupByGroupNameScheme(TssIdpUser tssIdpUser) {
			using (var groupPrincipal = CustomerMainOuPrincipalContext.GroupPrincipal_FindByIdentity(tssIdpUser.AdGroupName)) {
				if (groupPrincipal.IsNull) {
					throw new Exception("AssingGroup: Cannot find group: " + tssIdpUser.AdGroupName);
				}
				using (var userPrincipal =
					 UserOuPrincipalContext.UserPrincipal_FindByIdentity(
						 IdentityType.SamAccountName, tssIdpUser.SamAccountName)) {
					if (userPrincipal.IsNull) {
						throw new Exception(string.Format("Unable to find UserPrincipal for AD account <{0}>",
							 tssIdpUser.SamAccountName));
					}
					try {
						groupPrincipal.Members.Add(userPrincipal);
						groupPrincipal.Save();
					} catch (PrincipalExistsException) {
						// Account is already member..
					} catch (Exception e) {
						throw new Exception("Not able to save group principal<" + groupPrincipal.DistinguishedName + ">: " + e.Message, e);
					}
				}
			}
			// Woho!
			return true;
		}

		/// <summary>
		/// The create home directory.
		/// </summary>
		/// <param name="tssIdpUser">
		/// The tss idp user.
		/// </param>
		/// <param name="sid">
		/// </param>
		public void CreateHomeDirectory(TssIdpUser tssIdpUser, string sid) {
			using (var impersonation = new Impersonation(this.AdSettings.DnsConnectString, this.AdSettings.User,
				this.AdSettings.Password)) {
				DirectoryInfo di = Directory.CreateDirectory(this.AdSettings.HomeDirectoryRoot +
															 tssIdpUser.SamAccountName);
				var userAccessRule = new FileSystemAccessRule(new SecurityIdentifier(sid),
					FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.None, AccessControlType.Allow);
				DirectorySecurity acl = di.GetAccessControl();

				int count = 0;
				while (true) {
					try {
						acl.AddAccessRule(userAccessRule);
						break;
					} catch (IdentityNotMappedException) {
						if(count > 2) {
							throw;
						}
						count++;
						Thread.Sleep(1000 * count * count);
					}
				}

				di.SetAccessControl(acl);
			}
		}

		/// <summary>
		/// The delete home directory.
		/// </summary>
		/// <param name="tssIdpUser">
		/// The tss idp user.
		/// </param>
		public void DeleteHomeDirectory(TssIdpUser tssIdpUser) {
			DeleteHomeDirectory(this.AdSettings.HomeDirectoryRoot, tssIdpUser.SamAccountName);
		}

		/// <summary>
		/// The delete home directory.
		/// </summary>
		/// <param name="samAccountName">
		/// The sam account name.
		/// </param>
		public void DeleteHomeDirectory(string samAccountName) {
			DeleteHomeDirectory(this.AdSettings.HomeDirectoryRoot, samAccountName);
		}

		public void DeleteHomeDirectory(string homeDirectoryRoot, string samAccountName) {
			if (samAccountName.Length == 0) {
				return;
			}

			DeleteDirectory(homeDirectoryRoot + samAccountName);
		}

		/// <summary>
		/// The delete directory.
		/// </summary>
		public void DeleteDirectory(string directory) {
			using (new Impersonation(this.AdSettings.DnsConnectString, this.AdSettings.User,
				this.AdSettings.Password)) {
				if (!Directory.Exists(directory)) {
					return;
				}

				PrepareDirectory(directory);
				Directory.Delete(directory, true);
			}
		}

		/// <summary>
		/// The prepare tree for deletetion.
		/// </summary>
		/// <param name="directory">
		/// The tree root directory.
		/// </param>
		/// <exception cref="Exception">
		/// If unable to find for example, a file.
		/// </exception>
		private static void PrepareDirectory(string directory) {
			if (!Directory.Exists(directory)) {
				return;
			}

			string[] files;
			string[] subDirs;
			files = Directory.GetFiles(directory);
			subDirs = Directory.GetDirectories(directory);
			foreach (string file in files) {
				File.SetAttributes(file, FileAttributes.Normal);
			}

			foreach (string dir in subDirs) {
				PrepareDirectory(dir);
			}

			var di = new DirectoryInfo(directory);
			di.Attributes &= ~FileAttributes.ReadOnly;
		}

		/// <summary>
		/// The delete account.
		/// </summary>
		/// <param name="tssIdpUser">
		/// The tss idp user.
		/// </param>
		public void DeleteAccount(TssIdpUser tssIdpUser) {
			DeleteAccount(tssIdpUser.SamAccountName);
		}

		/// <summary>
		/// The delete account.
		/// </summary>
		/// <param name="identity">
		/// The identity.
		/// </param>
		public void DeleteAccount(string identity) {
			using (var userPrincipal = UserOuPrincipalContext.UserPrincipal_FindByIdentity(identity)) {
				if (userPrincipal.IsNull) {
					return;
				}

				userPrincipal.Delete();
			}
		}

		public void AddAdUserToLargeFontGroup(string identity) {
			AddAdUserToGroup(identity, LargeFontGroupName);
		}

		/// <summary>
		/// The add ad user to group.
		/// </summary>
		/// <param name="identity">
		/// The identity.
		/// </param>
		/// <param name="group">
		/// The group.
		/// </param>
		public void AddAdUserToGroup(string identity, string group) {
			using (var groupPrincipal = RootOuPrincipalContext.GroupPrincipal_FindByIdentity(group)) {
				if (groupPrincipal.IsNull) {
					throw new Exception(string.Format("AddAdUserToGroup: Cannot find group: {0} in {1}", group, CustomerMainOuPrincipalContext.Container));
				}
				using (var userPrincipal =
					 UserOuPrincipalContext.UserPrincipal_FindByIdentity(
						 IdentityType.SamAccountName, identity)) {
					if (userPrincipal.IsNull) {
						throw new Exception(string.Format("Unable to find UserPrincipal for AD account <{0}>",
							 identity));
					}
					try {
						groupPrincipal.Members.Add(userPrincipal);
						groupPrincipal.Save();
					} catch (PrincipalExistsException) {
						// Account is already member..
					} catch (Exception e) {
						throw new Exception(string.Format("Not able to save group principal<{0}>:{1}",
						  groupPrincipal.DistinguishedName, e.Message), e);
					}
				}
			}
		}

		public void RemoveAdUserFromLargeFontGroup(string identity) {
			RemoveAdUserFromGroup(identity, LargeFontGroupName);
		}

		/// <summary>
		/// The remove ad user from group.
		/// </summary>
		/// <param name="identity">
		/// The identity.
		/// </param>
		/// <param name="group">
		/// The group.
		/// </param>
		public void RemoveAdUserFromGroup(string identity, string group) {
			using (var groupPrincipal = RootOuPrincipalContext.GroupPrincipal_FindByIdentity(group)) {
				if (groupPrincipal.IsNull) {
					throw new Exception(string.Format("RemoveAdUserGroup: Cannot find group: {0} in {1}", group, CustomerMainOuPrincipalContext.Container));
				}

				using (var userPrincipal =
					 UserOuPrincipalContext.UserPrincipal_FindByIdentity(
						 IdentityType.SamAccountName, identity)) {
					if (userPrincipal.IsNull) {
						throw new Exception(string.Format("Unable to find UserPrincipal for AD account <{0}>",
							 identity));
					}
					groupPrincipal.Members.Remove(userPrincipal);
					try {
						groupPrincipal.Save();
					} catch (Exception e) {
						throw new Exception("Not able to save group principal <" + groupPrincipal.DistinguishedName + ">: " +
							  e.Message, e);
					}
				}
			}
		}

		public bool MemberOfLargeFontGroup(string identity) {
			return MemberOfGroup(identity, LargeFontGroupName);
		}

		/// <summary>
		/// The test member of group.
		/// </summary>
		/// <param name="identity">
		/// The identity.
		/// </param>
		/// <param name="group">
		/// The group.
		/// </param>
		/// <returns>
		/// The <see cref="bool"/>.
		/// </returns>
		public bool MemberOfGroup(string identity, string group) {
			using (var groupPrincipal = RootOuPrincipalContext.GroupPrincipal_FindByIdentity(group)) {
				if (groupPrincipal.IsNull) {
					throw new Exception(string.Format("MemberOfGroup: Cannot find group: {0} in {1}", group, CustomerMainOuPrincipalContext.Container));
				}

				using (var userPrincipal =
					 UserOuPrincipalContext.UserPrincipal_FindByIdentity(
						 IdentityType.SamAccountName, identity)) {
					if (userPrincipal.IsNull) {
						throw new Exception(string.Format("Unable to find UserPrincipal for AD account <{0}>",
							 identity));
					}

					return groupPrincipal.Members.Contains(userPrincipal);
				}
			}
		}
		#endregion
	}
}
