using System;
using System.ServiceModel;
using WE.Api.Common.Interfaces;

namespace WE.Api.Common.Faults
{
    /// <summary>Defines a default fault exception logger implementation for Web Express API.</summary>
    /// <typeparam name="TDetail">The type of the detail.</typeparam>
    /// <seealso cref="IFaultLogger{FaultException}" />
    public class DefaultFaultExceptionLogger<TDetail> : IFaultLogger<FaultException<TDetail>>
    {
        private readonly IFaultLogger<TDetail> _faultLogger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultFaultExceptionLogger{TDetail}" /> class.
        /// </summary>
        /// <param name="faultLogger">The fault logger.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="faultLogger" /> parameter cannot be null.</exception>
        public DefaultFaultExceptionLogger(IFaultLogger<TDetail> faultLogger)
        {
            _faultLogger = faultLogger ?? throw new ArgumentNullException(nameof(faultLogger));
        }

        /// <summary>Logs the specified fault details.</summary>
        /// <param name="fault">The fault.</param>
        /// <param name="exception">The exception.</param>
        public void Log(FaultException<TDetail> fault, Exception exception = null)
        {
            _faultLogger.Log(fault != null ? fault.Detail : default(TDetail), exception);
        }
    }
}
