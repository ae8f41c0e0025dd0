using System.Collections.Generic;
using System;
using System.DirectoryServices;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
   public class AdHandler
   {
	  /// <summary>flag to indicate that the password never expires (0x10000)</summary>
	  private const int PASSWORD_NEVER_EXPIRES = 0x10000;
	  /// <summary>mask that clears the account disabled flag (~0x0002)</summary>
	  private const int CLEAR_ACCOUNT_DISABLE = -0x0003;

	  /// <summary>Looks up a entry from its LDAP path</summary>
	  /// <param name="path">Path to entry</param>
	  /// <param name="domain">Domain name (optional)</param>
	  /// <param name="username">AD Username (optional)</param>
	  /// <param name="password">AD Password (optional)</param>
	  /// <returns>A DirectoryEntry walking the LDAP path</returns>
	  /// <exception cref="Exception">Raises Exception when fails to find entry</exception>
	  public static DirectoryEntry GetDirectoryEntry(string path, string domain, string username, string password)
	  {
		 DirectoryEntry entry = null;
		 try
		 {
			entry = new DirectoryEntry(path)
			{
			   Username = string.IsNullOrEmpty(domain) ? username : string.Format(@"{0}\{1}", domain, username),
			   Password = password
			};
			entry.RefreshCache();
			return entry;
		 }
		 catch (Exception ex)
		 {
			if (entry != null)
			{
			   entry.Dispose();
			}
			throw new Exception(string.Format("Couldn't login to AD<{0}>: {1}", path, ex.Message), ex);
		 }
	  }

	  /// <summary>Creates an Organizational Unit as a child to a DirectoryEntry</summary>
	  /// <param name="entry">Parent AD entry</param>
	  /// <param name="name">New Organizational Unit name</param>
	  /// <returns>The DirectoryEntry for the new Organizational Unit</returns>
	  /// <exception cref="Exception">Raises Exception when fails to create entry</exception>
	  public static DirectoryEntry AddOrganizationalUnit(DirectoryEntry entry, string name)
	  {
		 try
		 {
			if (HasOrganizationalUnit(entry, name))
			{
			   return GetOrganizationalUnit(entry, name);
			}
			var newEntry = entry.Children.Add(string.Format("OU={0}", name), "OrganizationalUnit");
			newEntry.CommitChanges();
			return newEntry;
		 }
		 catch (Exception ex)
		 {
			throw new Exception(string.Format("Couldn't create organizational unit<OU={0}> in <{1}>: {2}", name, entry.Path, ex.Message), ex);
		 }
	  }
	  /// <summary>Gets a child Organizational Unit from parent DirectoryEntry</summary>
	  /// <param name="entry">Parent AD entry</param>
	  /// <param name="name">Name of the Organizational Unit</param>
	  /// <returns>The DirectoryEntry for the Organizational Unit</returns>
	  /// <exception cref="Exception">Raises Exception when fails to find entry</exception>
	  public static DirectoryEntry GetOrganizationalUnit(DirectoryEntry entry, string name)
	  {
		 return GetOrganizationalUnit(entry, new List<string> { name });
	  }
	  /// <summary>Gets a child Organizational Unit from parent DirectoryEntry, from a chain of containing Organizational Units</summary>
	  /// <param name="entry">Parent AD entry</param>
	  /// <param name="names">List of containing names of the Organizational Unit, start with the "outermost"</param>
	  /// <returns>The DirectoryEntry for the Organizational Unit</returns>
	  /// <exception cref="Exception">Raises Exception when fails to find entry</exception>
	  /// <example>PRIVITIA.Welfare.Titan.Paas.Ad.AdHandler.GetOrganizationalUnit(groupEntry, new List<string> { "Configuration", "TSPROG" });</example>
	  public static DirectoryEntry GetOrganizationalUnit(DirectoryEntry entry, List<string> names)
	  {
		 try
		 {
			var res = entry;
			foreach (var name in names)
			{
			   res = res.Children.Find(string.Format("OU={0}", name), "OrganizationalUnit");
			}
			return res;
		 }
		 catch (Exception ex)
		 {
			throw new Exception(string.Format("Couldn't find organizational unit<{0}> in <{1}>: {2}", GetOrganizationalUnitsString(names), entry.Path, ex.Message), ex);
		 }
	  }
	  /// <summary>Checks the existance of a Organizational Unit as a child to a DirectoryEntry</summary>
	  /// <param name="entry">Parent AD entry</param>
	  /// <param name="name">Name of the Organizational Unit</param>
	  /// <returns>true if exist otherwise false</returns>
	  public static bool HasOrganizationalUnit(DirectoryEntry entry, string name)
	  {
		 try
		 {
			entry.Children.Find(string.Format("OU={0}", name), "OrganizationalUnit").Dispose();
			return true;
		 }
		 catch (Exception)
		 {
			return false;
		 }
	  }

	  /// <summary>Creates a group as a child to a DirectoryEntry</summary>
	  /// <param name="entry">Parent AD entry</param>
	  /// <param name="name">New group name</param>
	  /// <returns>The DirectoryEntry for the new group</returns>
	  /// <exception cref="Exception">Raises Exception when fails to create entry</exception>
	  public static DirectoryEntry AddGroup(DirectoryEntry entry, string name)
	  {
		 try
		 {
			if (HasGroup(entry, name))
			{
			   return GetGroup(entry, name);
			}
			var newEntry = entry.Children.Add(string.Format("CN={0}", name), "Group");
			newEntry.Properties["SAMAccountName"].Add(name);
			newEntry.CommitChanges();
			return newEntry;
		 }
		 catch (Exception ex)
		 {
			throw new Exception(string.Format("Couldn't create group<CN={0}> in <{1}>: {2}", name, entry.Path, ex.Message), ex);
		 }
	  }
	  /// <summary>Gets a child group from parent DirectoryEntry</summary>
	  /// <param name="entry">Parent AD entry</param>
	  /// <param name="name">Name of the group</param>
	  /// <returns>The DirectoryEntry for the group</returns>
	  /// <exception cref="Exception">Raises Exception when fails to find entry</exception>
	  public static DirectoryEntry GetGroup(DirectoryEntry entry, string name)
	  {
		 try
		 {
			return entry.Children.Find(string.Format("CN={0}", name), "Group");
		 }
		 catch (Exception ex)
		 {
			throw new Exception(string.Format("Couldn't find group<CN={0}> in <{1}>: {2}", name, entry.Path, ex.Message), ex);
		 }
	  }
	  /// <summary>Checks the existance of a group as a child to a DirectoryEntry</summary>
	  /// <param name="entry">Parent AD entry</param>
	  /// <param name="name">Name of the group</param>
	  /// <returns>true if exist otherwise false</returns>
	  public static bool HasGroup(DirectoryEntry entry, string name)
	  {
		 try
		 {
			entry.Children.Find(string.Format("CN={0}", name), "Group").Dispose();
			return true;
		 }
		 catch (Exception)
		 {
			return false;
		 }
	  }
	  /// <summary>Adds a member to a group</summary>
	  /// <param name="group">AD Group entry</param>
	  /// <param name="member">New member entry</param>
	  /// <returns>true if added member correctly otherwise false</returns>
	  /// <exception cref="Exception">Raises Exception when fails to create entry</exception>
	  public static bool AddGroupMember(DirectoryEntry group, DirectoryEntry member)
	  {
		 var memberPath = GetDomainContainerFromLdapPath(member.Path);
		 try
		 {
			if (IsGroupMember(group, member))
			{
			   return true;
			}

			group.Properties["member"].Add(memberPath);
			group.CommitChanges();
			return true;
		 }
		 catch (Exception ex)
		 {
			throw new Exception(string.Format("Couldn't add member<{0}> to group<{1}>: {2}", memberPath, group.Path, ex.Message), ex);
		 }
	  }
	  /// <summary>Checks if a DirectoryEntry is member of a group</summary>
	  /// <param name="group">AD Group entry to check within</param>
	  /// <param name="member">The member entry to verify</param>
	  /// <returns>true if member, otherwise false</returns>
	  public static bool IsGroupMember(DirectoryEntry group, DirectoryEntry member)
	  {
		 try
		 {
			foreach (var memberOf in member.Properties["memberOf"])
			{
			   if (((string)memberOf).Equals(GetDomainContainerFromLdapPath(group.Path), StringComparison.InvariantCultureIgnoreCase) ||
				  ((string)memberOf).Equals(GetDomainContainerFromLdapPath(group.Path).Replace(", ", ","), StringComparison.InvariantCultureIgnoreCase))
			   {
				  return true;
			   }
			}
			return false;
		 }
		 catch (Exception)
		 {
			return false;
		 }
	  }

	  /// <summary>Creates a new service (restricted) user within connected AD</summary>
	  /// <param name="entry">Parent DirectoryEntry where the AD User should be connected at (must be connected within another domain)</param>
	  /// <param name="name">The common name of the User (i.e. display name)</param>
	  /// <param name="domain">Name of the connected domain</param>
	  /// <param name="firstName">First name</param>
	  /// <param name="surName">Surname or lastname</param>
	  /// <param name="sAMAccountName">Account name to be used at LDAP binds (i.e. Windows logon user name - must be same as common name)</param>
	  /// <param name="password">A valid password for password policy</param>
	  /// <param name="properties">Optional Additional Ad Directory Properties</param>
	  /// <returns>User as a DirectoryEntry</returns>
	  /// <exception cref="Exception">Raises Exception when fails to create AD user</exception>
	  public static DirectoryEntry AddServiceUser(DirectoryEntry entry, string name, string domain, string firstName, string surName, string sAMAccountName, string password, Dictionary<string, string> properties)
	  {
		 try
		 {
			if (HasUser(entry, name))
			{
			   return GetUser(entry, name);
			}
			var newEntry = entry.Children.Add(string.Format("CN={0}", name), "User");
			newEntry.Properties["givenName"].Add(firstName);
			newEntry.Properties["sn"].Add(surName);
			newEntry.Properties["displayName"].Add(name);
			newEntry.Properties["SAMAccountName"].Add(sAMAccountName);
			newEntry.Properties["userPrincipalName"].Add(string.IsNullOrWhiteSpace(domain) ? sAMAccountName : string.Format("{0}@{1}", sAMAccountName, domain));
			// Additional properties
			if (properties != null)
			{
			   foreach (var keyValue in properties)
			   {
				  newEntry.Properties[keyValue.Key].Add(keyValue.Value);
			   }
			}
			newEntry.CommitChanges();
			newEntry.Dispose();
			newEntry = GetUser(entry, name);
			// Can only chage password on new user after it's added to directory
			newEntry.Invoke("SetPassword", new object[] { password });
			// Password must not expire
			newEntry.Properties["userAccountControl"].Value = (int)newEntry.Properties["userAccountControl"].Value | PASSWORD_NEVER_EXPIRES;
			// Remove disable if exist (Must be after first CommitChanges - else set's it back to disable mode)
			newEntry.Properties["userAccountControl"].Value = (int)newEntry.Properties["userAccountControl"].Value & CLEAR_ACCOUNT_DISABLE;
			newEntry.CommitChanges();
			return newEntry;
		 }
		 catch (Exception ex)
		 {
			throw new Exception(string.Format("Couldn't create user<CN={0}> in <{1}>: {2}", name, entry.Path, ex.Message), ex);
		 }
	  }

	  /// <summary>Find an existing user within connected AD</summary>
	  /// <param name="entry">Parent DirectoryEntry where the AD User exist</param>
	  /// <param name="name">The common name of the User (i.e. display name)</param>
	  /// <returns>User as a DirectoryEntry</returns>
	  /// <exception cref="Exception">Raises Exception when fails to find AD user</exception>
	  public static DirectoryEntry GetUser(DirectoryEntry entry, string name)
	  {
		 try
		 {
			return entry.Children.Find(string.Format("CN={0}", name), "User");
		 }
		 catch (Exception ex)
		 {
			throw new Exception(string.Format("Couldn't find user<CN={0}> in <{1}>: {2}", name, entry.Path, ex.Message), ex);
		 }
	  }

	  /// <summary>Checks if a user already exist</summary>
	  /// <param name="entry">Parent DirectoryEntry where the AD User should exist</param>
	  /// <param name="name">The common name of the User (i.e. display name)</param>
	  /// <returns>true if exist otherwise false</returns>
	  public static bool HasUser(DirectoryEntry entry, string name)
	  {
		 try
		 {
			entry.Children.Find(string.Format("CN={0}", name), "User").Dispose();
			return true;
		 }
		 catch (Exception)
		 {
			return false;
		 }
	  }

	  /// <summary>Returns the domain prefix from a LDAP path</summary>
	  /// <param name="path">Path to query</param>
	  /// <returns>Domain prefix - example: <name> from "LDAP://<servername>:<port>/<name>"</returns>
	  private static string GetDomainContainerFromLdapPath(string path)
	  {
		 int start = path.LastIndexOf("/");
		 if (start > -1 && start + 1 < path.Length)
		 {
			return path.Substring(start + 1);
		 }
		 return path;
	  }

	  private static string GetOrganizationalUnitsString(List<string> organizationalUnits)
	  {
		 var res = string.Empty;
		 foreach (var o in organizationalUnits)
		 {
			res = (res.Equals(string.Empty) ? string.Format("OU={0}", o) : string.Format("OU={0}, ", o)) + res;
		 }
		 return res;
	  }
   }
}
