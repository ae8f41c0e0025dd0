using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Creates the AdministrationWS client the managers call, pointed at the configured meta service.
	/// </summary>
	internal static class AdministrationProxy
	{
		internal static AdministrationWS Create(ExecutionContext executionContext)
		{
			AdministrationWS proxy = new AdministrationWS();
			ConfigurationManager.InitializeClientProxy(proxy, executionContext);
			return proxy;
		}
	}
}
