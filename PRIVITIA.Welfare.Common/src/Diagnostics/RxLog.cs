/*
 * Wraps a SysLog writer built from a required execution context and a facility. It exposes
 * information, warning and critical reports that pass the message with an empty second argument.
 * The constructor subscribes once per process to the static SysLogBase.PreCreateLogItem event and
 * forwards each notification to the static PreCreateRxLogItem event. Subscribers therefore receive
 * the pre-creation notifications that SysLogBase publishes.
 */
using System;
using PRIVITIA.Welfare.Common.SysLogAgent;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
	public class RxLog
	{
        public delegate void PreCreateRxLogItemDelegate(object sender, PreCreateLogItemArgs args);
		public static event PreCreateRxLogItemDelegate PreCreateRxLogItem;

		SysLog m_sysLog;

		ExecutionContext m_executionContext;

		/// <summary>
		/// Guarded by s_preCreateLock so that concurrent constructors attach the forwarding handler
		/// only once; without it each new instance would add another handler, and subscribers would
		/// receive every notification repeatedly.
		/// </summary>
		private static bool s_preCreateHooked;
		private static readonly object s_preCreateLock = new object();

		public RxLog(string source, ExecutionContext context, Facility facility)
		{
			if (context != null)
			{
				m_executionContext = context;
			}
			else
			{
				// A null context is rejected before any hook is attached or SysLog created.
				throw new ApplicationException("Execution Context is null");
			}

            lock (s_preCreateLock)
            {
                if (!s_preCreateHooked)
                {
                    // The handler is bound to the first instance constructed, which the static
                    // event keeps reachable for the life of the process.
                    SysLogBase.PreCreateLogItem += new SysLogBase.PreCreateLogItemDelegate(SysLog_PreCreateLogItem);
                    s_preCreateHooked = true;
                }
            }

			m_sysLog = new SysLog(source, m_executionContext, facility, "Rexnet");
		}

		public void OnPreCreateRxLogItem(object sender, PreCreateLogItemArgs args)
		{
			if (PreCreateRxLogItem != null)
			{
				PreCreateRxLogItem(sender, args);
			}
		}
				
		public string ReportInformation(string message)
		{
			return m_sysLog.ReportInformation(message, string.Empty);
		}

		public string ReportWarning(string message)
		{
			return m_sysLog.ReportWarning(message, string.Empty);
		}

		public string ReportCritical(string message)
		{
			return m_sysLog.ReportCritical(message, string.Empty);
		}

		private void CreateExecutionContext()
		{
			ExecutionContext ctx = new ExecutionContext(ConfigurationManager.GetDomain("Test_SE"));
			ctx.Properties.Add("PersonId", "20090929");
			ctx.Properties.Add("UserName", "User Name");
			ctx.Properties.Add("UserHostAddress", "127.0.0.1");
			ctx.Properties.Add("UserHostAgent", "Mozilla%2f4.0+(compatible%3b+MSIE+7.0%3b+Windows+NT+6.0%3b+SLCC1%3b+.NET+CLR+2.0.50727%3b+Media+Center+PC+5.0%3b+InfoPath.2%3b+.NET+CLR+3.5.21022%3b+.NET+CLR+3.5.30729%3b+.NET+CLR+3.0.30618%3b+MS-RTC+LM+8)");
			ctx.Properties.Add("Actor", "Actor_Anonymous");
			ctx.Properties.Add("Role", "Teacher");

			m_executionContext = ctx;
		}

		void SysLog_PreCreateLogItem(object sender, PreCreateLogItemArgs args)
		{
			OnPreCreateRxLogItem(sender, args);
		}

	}
}
