using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel.Utilities;
using System;
using System.ServiceModel;
using WE.Api.Common.Extensions;
using WE.Api.Common.Interfaces;
using WE.Api.Models.V1.Faults;

namespace WE.Api.Common.Faults
{
    /// <summary>Defines a fault handler for Web Express service client APIs.</summary>
    /// <seealso cref="FaultExceptionProtector{TApiFault}" />
    /// <seealso cref="IFactory{ApiFault, Exception}" />
    /// <seealso cref="IFactory{FaultException{ApiFault}, Exception}" />
    /// <seealso cref="IFactory{FaultException{ApiFault}, ApiFault}" />
    public class FaultHandler : FaultExceptionProtector<ApiFault>, IFactory<ApiFault, Exception>, IFactory<FaultException<ApiFault>, ApiFault>, IFactory<FaultException<ApiFault>, Exception>
    {
        private readonly IFactory<FaultException<ApiFault>, ApiFault> _faultExceptionFromApiFaultFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="FaultHandler"/> class.
        /// </summary>
        public FaultHandler() : this(new DefaultApiFaultFactory(), new DefaultApiFaultLogger())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FaultHandler"/> class.
        /// </summary>
        /// <param name="apiFaultFactor">The API fault factor.</param>
        public FaultHandler(IFactory<ApiFault, Exception> apiFaultFactor) : this(apiFaultFactor, new DefaultApiFaultLogger())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FaultHandler"/> class.
        /// </summary>
        /// <param name="apiFaultLogger">The API fault logger.</param>
        public FaultHandler(IFaultLogger<ApiFault> apiFaultLogger) : this(new DefaultApiFaultFactory(), apiFaultLogger)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FaultHandler"/> class.
        /// </summary>
        /// <param name="apiFaultFactory">The API fault factory.</param>
        /// <param name="apiFaultLogger">The API fault logger.</param>
        public FaultHandler(IFactory<ApiFault, Exception> apiFaultFactory, IFaultLogger<ApiFault> apiFaultLogger) : this(
            apiFaultFactory, apiFaultLogger, new DefaultFaultExceptionFactory(apiFaultFactory),
            new DefaultFaultExceptionFactory(apiFaultFactory))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FaultHandler"/> class.
        /// </summary>
        /// <param name="apiFaultFactory">The API fault factory.</param>
        /// <param name="apiFaultLogger">The API fault logger.</param>
        /// <param name="faultExceptionFromApiFaultFactory">The fault exception factory.</param>
        /// <param name="faultExceptionFromExceptionFactory">The fault builder.</param>
        public FaultHandler(IFactory<ApiFault, Exception> apiFaultFactory, IFaultLogger<ApiFault> apiFaultLogger,
            IFactory<FaultException<ApiFault>, ApiFault> faultExceptionFromApiFaultFactory,
            IFactory<FaultException<ApiFault>, Exception> faultExceptionFromExceptionFactory) : base(
            AddLoggerDecorator(faultExceptionFromExceptionFactory ?? new DefaultFaultExceptionFactory(apiFaultFactory), apiFaultLogger))
        {
            ApiFaultFactory = apiFaultFactory ?? new DefaultApiFaultFactory();
            ApiFaultLogger = apiFaultLogger;
            _faultExceptionFromApiFaultFactory = faultExceptionFromApiFaultFactory ?? new DefaultFaultExceptionFactory(ApiFaultFactory);
        }

        /// <summary>Gets the API fault factory.</summary>
        public IFactory<ApiFault, Exception> ApiFaultFactory { get; }

        /// <summary>Gets the API fault logger.</summary>
        public IFaultLogger<ApiFault> ApiFaultLogger { get; }

        ApiFault IFactory<ApiFault, Exception>.Create(Exception exception) => CreateApiFault(exception);

        FaultException<ApiFault> IFactory<FaultException<ApiFault>, ApiFault>.Create(ApiFault fault) => CreateFaultException(fault);

        FaultException<ApiFault> IFactory<FaultException<ApiFault>, Exception>.Create(Exception exception) => CreateFaultException(exception);

        /// <summary>Creates the API fault with specified exception.</summary>
        /// <param name="exception">The exception.</param>
        public virtual ApiFault CreateApiFault(Exception exception)
        {
            var fault = ApiFaultFactory.Create(exception);
            ApiFaultLogger?.Log(fault, exception);
            return fault;
        }

        /// <summary>Creates the fault exception.</summary>
        /// <param name="fault">The fault.</param>
        /// <param name="exception">The exception.</param>
        public virtual FaultException<ApiFault> CreateFaultException(ApiFault fault, Exception exception = null)
        {
            fault = fault ?? ApiFaults.InternalServerError();
            ApiFaultLogger?.Log(fault, exception);
            return _faultExceptionFromApiFaultFactory.Create(fault);
        }

        /// <summary>Creates the fault exception.</summary>
        /// <param name="code">The code.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        public FaultException<ApiFault> CreateFaultException(ErrorCode code, string message, Exception exception)
        {
            return CreateFaultException(new ApiFault(code, message), exception);
        }

        /// <summary>Creates the fault exception.</summary>
        /// <param name="code">The code.</param>
        /// <param name="message">The message.</param>
        /// <param name="correlationId">The correlation Id.</param>
        public FaultException<ApiFault> CreateFaultException(ErrorCode code, string message, string correlationId = null)
        {
            return CreateFaultException(new ApiFault(code, message, correlationId));
        }

        /// <summary>Creates the fault exception.</summary>
        /// <param name="exception">The exception.</param>
        public virtual FaultException<ApiFault> CreateFaultException(Exception exception)
        {
            return FaultExceptionFactoryFunc(exception);
        }

        private static IFactory<FaultException<TDetail>, T> AddLoggerDecorator<TDetail, T>(IFactory<FaultException<TDetail>, T> factory,
            IFaultLogger<TDetail> faultLogger)
        {
            if (faultLogger == null)
            {
                return factory;
            }

            return AddLoggerDecorator(factory, new DefaultFaultExceptionLogger<TDetail>(faultLogger));
        }

        private static IFactory<TFault, T> AddLoggerDecorator<TFault, T>(IFactory<TFault, T> factory, IFaultLogger<TFault> faultLogger)
        {
            if (faultLogger == null)
            {
                return factory;
            }

            return new FaultFactoryLoggerDecorator<TFault, T>(factory, faultLogger);
        }
    }
}
