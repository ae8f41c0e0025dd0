using System;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.ServiceModel;
using WE.Api.Common.Interfaces;
using WE.Api.Models.Extensions;
using WE.Api.Models.V1.Faults;
using ErrorCode = PRIVITIA.Welfare.Common.ErrorCode;
using ExecutionContext = PRIVITIA.Welfare.Common.ExecutionContext;
using SysLogAgent = PRIVITIA.Welfare.Common.SysLogAgent;

namespace WE.Api.Common.Faults
{
    /// <summary>Defines a default fault logger implementation.</summary>
    /// <seealso cref="IFaultLogger{ApiFault}" />
    public class DefaultApiFaultLogger : IFaultLogger<ApiFault>
    {
        private readonly Func<ISysLogBase> _getLogFunc;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultApiFaultLogger" /> class.
        /// </summary>
        /// <param name="getLogFunc">The method to obtain API framework specific <see cref="ISysLog" /> instance.</param>
        public DefaultApiFaultLogger(Func<ISysLogBase> getLogFunc = null)
        {
            _getLogFunc = getLogFunc ?? GetLog;
        }

        /// <summary>Logs the specified fault.</summary>
        /// <param name="fault">The fault.</param>
        /// <param name="exception">The exception.</param>
        public virtual void Log(ApiFault fault, Exception exception = null)
        {
            if (fault == null)
            {
                fault = ApiFaults.InternalServerError(exception?.Message);
            }

            if (fault.IsLogged())
            {
                return;
            }

            var logLevel = GetLogLevel(fault);
            fault.CorrelationId = _getLogFunc().Report(logLevel, fault.Message, exception);
        }

        /// <summary>Gets the specific <see cref="ISysLog" /> instance.</summary>
        /// <returns><see cref="ISysLog" />.</returns>
        protected virtual ISysLogBase GetLog()
        {
            ExecutionContextLocator.TryGetExecutionContext(out var context);
            context = context ?? new ExecutionContext(ConfigurationManager.SystemDomain);
            return new SysLog(ConfigurationManager.ApplicationKey, context);
        }

        /// <summary>Gets the log level.</summary>
        /// <param name="fault">The fault.</param>
        protected virtual SysLogAgent.LogLevel GetLogLevel(ApiFault fault)
        {
            switch (fault.Status)
            {
                case 400:
                case 401:
                case 403:
                    return SysLogAgent.LogLevel.Information;
                case 500:
                    return SysLogAgent.LogLevel.Error;
                case 503:
                    break;
                case 504:
                    return SysLogAgent.LogLevel.Warning;
                default:
                    return SysLogAgent.LogLevel.Debug;
            }

            return SysLogAgent.LogLevel.Information;
        }
    }
}
