/*
 * Provisions an AD account for a TSS id in a fixed order: credentials, account, terminal services
 * profile, group, then a home directory keyed by the SID that CreateAccount returns.
 */
using System;
using PRIVITIA.Welfare.Titan.Misc.Container;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
   public class AdUserHelper
   {
	  public static string AdditionalInfo { get; private set; }

	  public static TssIdpUser CreateAndConfigureUser(IUserHandler userHandler, ITssHandler tssHandler, string tssId)
	  {
		 AdditionalInfo = string.Empty;
		 var tssIdpUser = tssHandler.CreateAdCredentials(tssId);
		 string sid = userHandler.CreateAccount(tssIdpUser);
		 if (!userHandler.SetTerminalServicesProfile(tssIdpUser))
		 {
			throw new Exception("Unable to create TerminalServicesProfilePath");
		 }
		 try
		 {
			userHandler.AssignGroup(tssIdpUser);
		 }
		 catch (Exception)
		 {
			// This static hint is reset at the start of each call and stays readable after the
			// rethrow.
			AdditionalInfo = string.Format("Cannot add user to group <{0}>. Does group exist?", tssIdpUser.AdGroupName);
			throw;
		 }
		 userHandler.CreateHomeDirectory(tssIdpUser, sid);
		 return tssIdpUser;
	  }
   }
}
