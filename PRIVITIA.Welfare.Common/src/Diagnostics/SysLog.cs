using System;
using System.Configuration;
using PRIVITIA.Welfare.Common.SysLogAgent;
using System.Web;
using System.Diagnostics;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Configuration;
using System.Security.Permissions;


namespace PRIVITIA.Welfare.Common.Diagnostics
{
	/// <summary>
	/// SysLog allows clients to send log events to SysLog subsystem. 
	/// SysLog sends log events asynchronously in bulk.
	/// </summary>
	public class SysLog : SysLogBase
	{
		/// <summary>
		/// Creates SysLog.
		/// </summary>
		[Obsolete("Always create a SysLog with a domain. When logging for system, pass explicitly ConfigurationManager.SystemDomain")]
		public SysLog(string source)
			: base(source)
		{
		}

		/// <summary>
		/// Creates SysLog.
		/// </summary>
		/// <param name="domain">Indicates RTB domain, which does not necessarily mean the same as called domain (like dev, qa, prod, etc.).
		/// RTB domain indicates owner of the log item. Although the host might be shared between two applications, they can have different owners,
		/// in this case both applications must identify itself, like "dev" and "rtb", not "dev" or "rtb".</param>
		public SysLog(string source, string domain)
			: base(source, domain)
		{
		}

        /// <summary>
        /// Creates SysLog.
        /// </summary>
        /// <param name="domain">A configuration domain.</param>
        public SysLog(string source, IConfigurationDomain domain)
            : base(source, domain.DomainId)
        {
        }

        /// <summary>
        /// Creates SysLog.
        /// </summary>
        /// <param name="domain">Indicates application domain, which does not necessarily mean application environment name (like dev, qa, prod, etc.).
        /// Domain indicates owner of the log item. Although the host might be shared between two applications, they can have different owners,
        /// in this case both applications must identify itself, like "dev" and "rtb", not "dev" or "rtb".</param>
        /// <param name="subDomain">Defines a granular level of SysLog item grouping within a Domain.</param>
        public SysLog(string source, string domain, string subDomain)
            : base(source, domain, subDomain)
        {
        }

        /// <summary>
        /// Creates SysLog.
        /// </summary>
        /// <param name="executionContext">An execution context that is used when creating SysLog items</param>
        public SysLog(string source, IExecutionContext executionContext)
            : base(source, (IExecutionContext)executionContext)
        {
            if (executionContext != null)
            {
                CommonConstruct(source, executionContext.CurrentDomain.DomainId, Facility.Application);
                AddExecutionContext(executionContext);
            }
            else
            {
                CommonConstruct(source, String.Empty, Facility.Application);
            }
        }

        /// <summary>
        /// Creates SysLog.
        /// </summary>
        /// <param name="executionContext">An execution context that is used when creating SysLog items</param>
        /// <param name="subDomain">Defines a granular level of SysLog item grouping within a Domain.</param>
        public SysLog(string source, IExecutionContext executionContext, string subDomain)
            : base(source, (IExecutionContext)executionContext, subDomain)
        {
            ConstructFromContext(source, executionContext, Facility.Application);
        }

		/// <summary>
		/// Creates SysLog.
		/// </summary>
		/// <param name="domain">Indicates RTB domain, which does not necessarily mean the same as called domain (like dev, qa, prod, etc.).
		/// RTB domain indicates owner of the log item. Although the host might be shared between two applications, they can have different owners,
		/// in this case both applications must identify itself, like "dev" and "rtb", not "dev" or "rtb".</param>
		/// <param name="facility">An coarse grain classification of SysLog item visible to Admin UI for filtering.</param>
		public SysLog(string source, string domain, Facility facility)
			: base(source, domain, facility)
		{
		}

        /// <summary>
        /// Creates SysLog.
        /// </summary>
        /// <param name="domain">A configuration domain.</param>
        /// <param name="facility">An coarse grain classification of SysLog item visible to Admin UI for filtering.</param>
        public SysLog(string source, IConfigurationDomain domain, Facility facility)
			: base(source, domain.DomainId, facility)
		{
		}

        /// <summary>
        /// Creates SysLog.
        /// </summary>
        /// <param name="executionContext">An execution context that is used when creating SysLog items</param>
        /// <param name="facility">An coarse grain classification of SysLog item visible to Admin UI for filtering.</param>
        public SysLog(string source, IExecutionContext executionContext, Facility facility)
			: base(source, (IExecutionContext)executionContext, facility)
		{
            if (executionContext != null)
			{
                CommonConstruct(source, executionContext.CurrentDomain.DomainId, facility);
                AddExecutionContext(executionContext);
            }
			else
			{
                CommonConstruct(source, String.Empty, facility);
			}
		}

        /// <summary>
        /// Creates SysLog.
        /// </summary>
        /// <param name="executionContext">An execution context that is used when creating SysLog items</param>
        /// <param name="facility">An coarse grain classification of SysLog item visible to Admin UI for filtering.</param>
        /// <param name="subDomain">Defines a granular level of SysLog item grouping within a Domain.</param>
        public SysLog(string source, IExecutionContext executionContext, Facility facility, string subDomain)
            : base(source, (IExecutionContext)executionContext, facility, subDomain)
        {
            ConstructFromContext(source, executionContext, facility);
        }

        /// <summary>
        /// Whether the SysLog dispatcher has started, so that logged items reach the configured target.
        /// </summary>
        public static bool IsInitialized
        {
            get { return SysLogDispatcher.IsInitialized; }
        }


        #region Private Helper Methods

        /// <summary>
        /// Add user host info property
        /// </summary>
        protected override void AddUserHostInfo()
        {
            try
            {
                if (HttpContext.Current != null)
                {
                    HttpContext context = HttpContext.Current;

                    var userHostAddress = new SysLogItemContext { Key = "#UserHostAddress", Value = context.Request.UserHostAddress};
                    InfoList.Add(userHostAddress);

                    var userAgent = new SysLogItemContext { Key = "#UserHostAgent", Value = context.Request.UserAgent};
                    InfoList.Add(userAgent);
                }
            }
            catch (HttpException)
            {
                //This handles cases when accessing HttpContext.Current.Request when Application has shutdown
            }
        }

        /// <summary>
        /// Add OS version info property
        /// </summary>
        protected override void AddOSVersionInfo()
        {
            var osVersion = new SysLogItemContext { Key = "#OSVersion", Value = Environment.OSVersion.ToString()};
            InfoList.Add(osVersion);
        }

        /// <summary>
        /// Add process info property
        /// </summary>
        protected override void AddProcessInfo()
        {
            SysLogItemContext pid = new SysLogItemContext();
            pid.Key = "#PID";
            pid.Value = Process.GetCurrentProcess().Id.ToString();
            InfoList.Add(pid);
        }
        
        /// <summary>
        /// Add machine info property
        /// </summary>
        protected override void AddMachineInfo()
        {
            var machineName = new SysLogItemContext { Key = "#Host", Value = Environment.MachineName};
            InfoList.Add(machineName);
        }

        private void ConstructFromContext(string source, IExecutionContext executionContext, Facility facility)
        {
            CommonConstruct(source, executionContext != null ? executionContext.CurrentDomain.DomainId : String.Empty, facility);
            if (executionContext != null)
            {
                AddExecutionContext(executionContext);
            }
        }

        private void AddExecutionContext(IExecutionContext context)
        {
            foreach (var kvp in context.Properties)
            {
                AddInformation(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Download into browser all pending logitems from dispatcher. Used for unit testing.
        /// </summary>
        /// <returns>List of SysLogItems</returns>
        public List<SysLogAdminAgent.SysLogItem> FlushBrowseItems()
		{
            return SysLogDispatcher.Singleton.FlushBrowseItems();
        }
        #endregion

		/// <summary>
		/// A wrapper around web service that does bulk item inserts. This method is called from dispatcher.
		/// </summary>
		public override void SendBulkItems(List<SysLogItem> items)
		{
            SysLogDispatcher.Singleton.SendBulkItems(items);
		}
	}
}
