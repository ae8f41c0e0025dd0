using System;
using PRIVITIA.Welfare.Common.SysLogAgent;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// SecurityLog is a SysLog that allows clients to send log events to SysLog subsystem. 
    /// SecurityLog sends log events asynchronously in bulk. Set's Facility to PRIVITIA.Welfare.Common.SysLogAgent.Facility.Security and other properties 
    /// accordinally.
    /// </summary>
    /// <example>
    /// This sample shows how to call the SecurityLog.
    /// <code>
    ///  var securityLog = new SecurityLog("DLLName", execCtx);
    ///  securityLog.AddInformation("Some Key", "Some Value");
    ///  securityLog.Send(LogLevel.Security, "Some Message");
    /// </code> 
    /// </example>
    public class SecurityLog : SysLog
    {
        /// <summary>
        /// Creates SecurityLog without a domain.
        /// </summary>
        public SecurityLog(string source)
            : base(source, String.Empty, Facility.Security)
        {
        }

        /// <summary>
        /// Creates SecurityLog.
        /// </summary>
        /// <param name="domain">Indicates application domain, which does not necessarily mean application environment name (like dev, qa, prod, etc.).
        /// Domain indicates owner of the log item. Although the host might be shared between two applications, they can have different owners,
        /// in this case both applications must identify itself, like "dev" and "rtb", not "dev" or "rtb".</param>
        public SecurityLog(string source, string domain)
            : base(source, domain, Facility.Security)
        {
        }

        /// <summary>
        /// Creates SecurityLog.
        /// </summary>
        /// <param name="executionContext">An execution context that is used when creating SysLog items</param>
        public SecurityLog(string source, IExecutionContext executionContext)
            : base(source, executionContext, Facility.Security)
        {
        }
    }
}
