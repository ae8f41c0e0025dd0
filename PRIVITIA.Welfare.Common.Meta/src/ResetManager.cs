using System;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using OperationResult = PRIVITIA.Welfare.Common.Meta.ServiceAgents.OperationalWS.OperationResult;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Makes a running application drop its cached configuration of the context's domain, through the
	/// application's OperationalService.
	/// </summary>
	public class ResetManager
	{
		private ExecutionContext _executionContext;

		public ResetManager(ExecutionContext executionContext)
		{
			_executionContext = executionContext;
		}

		/// <summary>
		/// Calls ResetConfiguration of the OperationalService at <paramref name="operationalServiceUri"/>.
		/// </summary>
		/// <returns>Success, or Error with the reason when the call failed or the application refused.</returns>
		public MetaServiceResult ResetApplicationConfiguration(string operationalServiceUri)
		{
			try
			{
				OperationResult result = new OperationalWS(operationalServiceUri) { UseDefaultCredentials = true }
					.ResetConfiguration(_executionContext.DomainId);

				if (result != null && result.Succeeded)
					return new MetaServiceResult(MetaServiceResultCode.Success) { Text = result.Message };

				return new MetaServiceResult(MetaServiceResultCode.Error) { Text = result == null ? "No answer" : result.Message };
			}
			catch (Exception ex)
			{
				new SysLog("ResetManager", _executionContext.CurrentDomain).ReportWarning("Reset of configuration failed on " + operationalServiceUri, ex);
				return new MetaServiceResult(MetaServiceResultCode.Error) { Text = ex.Message };
			}
		}
	}
}
