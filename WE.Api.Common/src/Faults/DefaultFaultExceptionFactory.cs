using PRIVITIA.Welfare.Common.Interfaces;
using System;
using System.ServiceModel;
using WE.Api.Models.V1.Faults;

namespace WE.Api.Common.Faults
{
    /// <summary>Defines a default fault exception factory for Web Express API.</summary>
    public class DefaultFaultExceptionFactory : IFactory<FaultException<ApiFault>, ApiFault>, IFactory<FaultException<ApiFault>, Exception>
    {
        private readonly IFactory<ApiFault, Exception> _apiFaultFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultFaultExceptionFactory" /> class.
        /// </summary>
        /// <param name="apiFaultFactory">The API fault factory.</param>
        public DefaultFaultExceptionFactory(IFactory<ApiFault, Exception> apiFaultFactory = null)
        {
            _apiFaultFactory = apiFaultFactory ?? new DefaultApiFaultFactory();
        }

        /// <summary>Creates the specified fault.</summary>
        /// <param name="fault">The fault.</param>
        public virtual FaultException<ApiFault> Create(ApiFault fault) => new FaultException<ApiFault>(fault, fault.Message);

        /// <summary>Creates the specified exception.</summary>
        /// <param name="exception">The exception.</param>
        public virtual FaultException<ApiFault> Create(Exception exception)
        {
            // Check if it is already a FaultException
            {
                if (exception is FaultException<ApiFault> faultException)
                {
                    return faultException;
                }
            }

            // Build it from generated ApiFault
            var apiFault = _apiFaultFactory.Create(exception) ?? ApiFaults.InternalServerError();
            return Create(apiFault);
        }
    }
}
