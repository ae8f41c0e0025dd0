/*
 * Each public method fills a UserConfigurationRequest from its arguments and sends it to the meta
 * service through the proxy that AdministrationProxy.Create returns for the stored execution
 * context. The six removals differ only in which of Identity, Key and ApplicationKey they set next
 * to Domain, and all of them go through the private Remove. The rename calls
 * RenameUCApplicationKey itself. Create is called again on every call, and only the
 * MetaServiceResult of each response is handed back.
 */
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using UserConfigurationRequest = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.UserConfigurationRequest;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Removes and renames the user configuration (per user, application and key) of a domain through the
	/// meta service. A part left null is not a condition of the removal.
	/// </summary>
	public class UserConfigurationManager
	{
		/// <summary>
		/// The only state: it is set in the constructor and passed to AdministrationProxy.Create on
		/// every call.
		/// </summary>
		private ExecutionContext _executionContext;

		public UserConfigurationManager(ExecutionContext executionContext)
		{
			_executionContext = executionContext;
		}

		/// <summary>
		/// Identity and Key stay unset, so the request names only the domain and the application.
		/// </summary>
		public MetaServiceResult RemoveApplication(string domain, string application)
		{
			return Remove(new UserConfigurationRequest() { Domain = domain, ApplicationKey = application });
		}

		/// <summary>
		/// The parameters come in the order key, then application. A caller passing them the other
		/// way round would fill Key with the application name.
		/// </summary>
		public MetaServiceResult RemoveKeyApplication(string domain, string key, string application)
		{
			return Remove(new UserConfigurationRequest() { Domain = domain, Key = key, ApplicationKey = application });
		}

		public MetaServiceResult RemoveUser(string domain, string user)
		{
			return Remove(new UserConfigurationRequest() { Domain = domain, Identity = user });
		}

		public MetaServiceResult RemoveUserApplication(string domain, string user, string application)
		{
			return Remove(new UserConfigurationRequest() { Domain = domain, Identity = user, ApplicationKey = application });
		}

		public MetaServiceResult RemoveUserKey(string domain, string user, string key)
		{
			return Remove(new UserConfigurationRequest() { Domain = domain, Identity = user, Key = key });
		}

		/// <summary>
		/// This sets all four parts, which makes it the narrowest of the six removals.
		/// </summary>
		public MetaServiceResult RemoveUserKeyApplication(string domain, string user, string key, string application)
		{
			return Remove(new UserConfigurationRequest() { Domain = domain, Identity = user, Key = key, ApplicationKey = application });
		}

		/// <summary>
		/// Renames an application: its key becomes newApplication (sent as the request's KeyValue).
		/// </summary>
		public MetaServiceResult RenameApplication(string domain, string oldApplication, string newApplication)
		{
			// The new name goes in KeyValue, not in Key. For example, RenameApplication("d",
			// "old", "new") sends ApplicationKey "old" and KeyValue "new".
			return AdministrationProxy.Create(_executionContext).RenameUCApplicationKey(
				new UserConfigurationRequest() { Domain = domain, ApplicationKey = oldApplication, KeyValue = newApplication }).MetaServiceResult;
		}

		/// <summary>
		/// Every removal ends here: one RemoveUserConfiguration call per request, returning the
		/// response's MetaServiceResult.
		/// </summary>
		private MetaServiceResult Remove(UserConfigurationRequest request)
		{
			return AdministrationProxy.Create(_executionContext).RemoveUserConfiguration(request).MetaServiceResult;
		}
	}
}
