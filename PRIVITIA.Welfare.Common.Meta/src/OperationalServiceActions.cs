using System.Text;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;
using InstallationResult = PRIVITIA.Welfare.Common.Meta.ServiceAgents.OperationalWS.InstallationResult;
using InstallationStep = PRIVITIA.Welfare.Common.Meta.ServiceAgents.OperationalWS.InstallationStep;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Runs the operations of an application's OperationalService and reports their outcome to the SysLog.
	/// </summary>
	public class OperationalServiceActions
	{
		private ExecutionContext _executionContext;

		public OperationalServiceActions(ExecutionContext executionContext)
		{
			_executionContext = executionContext;
		}

		/// <summary>
		/// Calls Install of the OperationalService at <paramref name="operationalServiceUri"/> with the given
		/// query string parameters.
		/// </summary>
		/// <returns>false when the installation's main step failed; its steps are written to the SysLog.</returns>
		public bool Install(string operationalServiceUri, string parameters)
		{
			InstallationResult result = new OperationalWS(operationalServiceUri) { UseDefaultCredentials = true, Timeout = 3600000 }
				.Install(parameters);

			StringBuilder content = new StringBuilder();
			if (result != null && result.MainStep != null)
				AppendStep(content, result.MainStep, 0);

			bool succeeded = result != null && result.MainStep != null && result.MainStep.State != "Failure";
			SysLog log = new SysLog("OperationalServiceActions", _executionContext.CurrentDomain);
			if (succeeded)
				log.ReportInformation("Install on " + operationalServiceUri + " completed", content.ToString());
			else
				log.ReportError("Install on " + operationalServiceUri + " failed", content.ToString());

			return succeeded;
		}

		private static void AppendStep(StringBuilder content, InstallationStep step, int level)
		{
			string indentation = new string(' ', level * 4);
			content.AppendLine(indentation + "[" + step.State + "] " + step.Name);
			if (!string.IsNullOrEmpty(step.Message))
				content.AppendLine(indentation + "  Message: " + step.Message);
			if (!string.IsNullOrEmpty(step.CorrelationId))
				content.AppendLine(indentation + "  CorrelationId: " + step.CorrelationId);
			if (step.Details != null)
				foreach (InstallationStep detail in step.Details)
					AppendStep(content, detail, level + 1);
		}
	}
}
