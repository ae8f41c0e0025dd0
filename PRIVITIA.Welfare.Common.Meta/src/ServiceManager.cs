using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Installs, updates and resets the meta service's database through the meta service.
	/// </summary>
	public class ServiceManager
	{
		private ExecutionContext _executionContext;

		public ServiceManager(ExecutionContext executionContext)
		{
			_executionContext = executionContext;
		}

		public MetaServiceResult Install()
		{
			return AdministrationProxy.Create(_executionContext).Install().MetaServiceResult;
		}

		public MetaServiceResult Update()
		{
			return AdministrationProxy.Create(_executionContext).Update().MetaServiceResult;
		}

		/// <summary>
		/// Resets the configuration in the database; one result per step the service took.
		/// </summary>
		public IEnumerable<MetaServiceResult> ResetDataBaseConfiguration()
		{
			ResetConfigurationResponse response = AdministrationProxy.Create(_executionContext).ResetConfiguration(new ResetConfigurationRequest());
			return response.Results ?? new MetaServiceResult[0];
		}
	}
}
