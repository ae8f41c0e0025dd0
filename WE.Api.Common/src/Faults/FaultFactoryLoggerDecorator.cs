using System;
using PRIVITIA.Welfare.Common.Factories;
using PRIVITIA.Welfare.Common.Interfaces;
using WE.Api.Common.Interfaces;

namespace WE.Api.Common.Faults
{
    /// <summary>Defines a decorator for fault factories which logs the fault by fault logger.</summary>
    /// <typeparam name="TFault">The type of the fault.</typeparam>
    /// <typeparam name="T">The type of the argument.</typeparam>
    /// <seealso cref="FactoryDecorator{TFault, T}" />
    public class FaultFactoryLoggerDecorator<TFault, T> : FactoryDecorator<TFault, T>
    {
        private readonly IFaultLogger<TFault> _faultLogger;

        /// <summary>
        /// Initializes a new instance of the <see cref="FaultFactoryLoggerDecorator{TFault, T}" /> class.
        /// </summary>
        /// <param name="faultFactory">The fault factory.</param>
        /// <param name="faultLogger">The fault logger.</param>
        public FaultFactoryLoggerDecorator(IFactory<TFault, T> faultFactory, IFaultLogger<TFault> faultLogger) : base(faultFactory)
        {
            _faultLogger = faultLogger ?? throw new ArgumentNullException(nameof(faultLogger));
        }

        /// <inheritdoc />
        public override TFault Create(T arg)
        {
            var fault = base.Create(arg);
            _faultLogger.Log(fault, arg as Exception);
            return fault;
        }
    }
}
