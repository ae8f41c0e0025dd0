using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using WE.Api.Common.Exceptions;
using WE.Api.Models.Extensions;
using WE.Api.Models.V1.Faults;
using ErrorCode = PRIVITIA.Welfare.Common.ErrorCode;
using FaultContractV2 = PRIVITIA.Welfare.Common.ServiceModel.V2.FaultContract;

namespace WE.Api.Common.Faults
{
    /// <summary>
    /// Defines default fault factory for the Web Express API framework.
    /// </summary>
    /// <seealso cref="DefaultApiFaultFactory" />
    public class DefaultApiFaultFactory : IFactory<ApiFault, Exception>
    {
        /// <summary>Creates new <see cref="ApiFault" />.</summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        public virtual ApiFault Create(Exception exception)
        {
            // Check if the exception is already an ApiFaultException, extract and return the contained ApiFault
            {
                var apiFaultException = GetAs<ApiFaultException>(exception);
                if (apiFaultException?.ApiFault != null)
                {
                    return apiFaultException.ApiFault;
                }
            }

            // Check if the exception contains ApiFault as the detail, return it
            {
                var faultException = GetAs<FaultException<ApiFault>>(exception);
                if (faultException?.Detail != null)
                {
                    return faultException.Detail;
                }
            }

            // Check if it is AggregateException, extend the matching logic to consider all inner exceptions
            {
                var aggregateException = GetAs<AggregateException>(exception);
                if (aggregateException != null)
                {
                    ApiFault apiFault = null;
                    aggregateException.Flatten().Handle(innerException =>
                    {
                        apiFault = apiFault ?? Create(innerException);
                        return true;
                    });

                    return apiFault ?? ApiFaults.InternalServerError();
                }
            }

            // Check if there are fault codes to extract to ApiFault

            {
                var errorId = GetErrorId(exception);
                if (errorId != null)
                {
                    var message = GetMessage(exception);
                    return CreateApiFault(errorId.Value, message);
                }
            }

            {
                var apiException = GetAs<InvalidModelException>(exception);
                if (apiException != null)
                {
                    return ApiFaults.InvalidEntity(apiException.ModelStates.SelectMany(kvp => kvp.Value.Errors.Select(x => x.ErrorMessage)).JoinMessages());
                }
            }

            {
                var apiException = GetAs<ArgumentNullException>(exception);
                if (apiException != null)
                {
                    return ApiFaults.RequiredArgument(apiException.ParamName, exception.Message);
                }
            }

            {
                var apiException = GetAs<ArgumentException>(exception);
                if (apiException != null)
                {
                    return ApiFaults.InvalidArgument(apiException.ParamName, exception.Message);
                }
            }

            {
                var apiException = GetAs<PRIVITIA.Welfare.Common.Configuration.UnknownDomainException>(exception);
                if (apiException != null)
                {
                    return ApiFaults.UnknownDomain(apiException.DomainId);
                }
            }

            {
                var apiException = GetAs<NotImplementedException>(exception);
                if (apiException != null)
                {
                    return ApiFaults.NotImplemented(exception.Message);
                }
            }

            {
                var apiException = GetAs<NotSupportedException>(exception);
                if (apiException != null)
                {
                    return ApiFaults.NotSupported(exception.Message);
                }
            }

            {
                var apiException = GetAs<TimeoutException>(exception);
                if (apiException != null)
                {
                    return ApiFaults.Timeout();
                }
            }

            {
                var apiException = GetAs<FeatureNotEnabledException>(exception);
                if (apiException != null)
                {
                    return ApiFaults.FeatureNotEnabled(apiException.FeatureId);
                }
            }

            {
                var apiException = GetAs<ResourceNotFoundException>(exception);
                if (apiException != null)
                {
                    return ApiFaults.NotFound(apiException.Resource);
                }
            }

            {
                var apiException = GetAs<QueryException>(exception);
                if (apiException != null)
                {
                    return ApiFaults.QueryFault(apiException.Message);
                }
            }

            return ApiFaults.InternalServerError();
        }

        /// <summary>Creates the API fault.</summary>
        /// <param name="errorId">The error identifier.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        protected virtual ApiFault CreateApiFault(int errorId, string message)
        {
            switch ((ErrorCode)errorId)
            {
                case ErrorCode.Unauthorized:
                    return ApiFaults.AccessDenied(message);
                case ErrorCode.NotFound:
                    return ApiFaults.NotFound(string.Empty, message);
                case ErrorCode.InvalidArgument:
                    return ApiFaults.InvalidArgument(string.Empty, message);
                default:
                    return ApiFaults.InternalServerError();
            }
        }

        /// <summary>Gets the specified exception as requested type.</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        protected static T GetAs<T>(Exception exception)
            where T : class => exception as T;

        /// <summary>Gets the error identifier.</summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        protected static int? GetErrorId(Exception exception)
        {
            return GetValue<int?>(exception, null,
                x => x.ErrorId,
                x => x.ErrorId,
                x => x.ErrorId);
        }

        /// <summary>Gets the fault contract v1.</summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        protected static FaultContract GetFaultContractV1(Exception exception)
            => GetFaultExceptionDetail<FaultContract>(exception);

        /// <summary>Gets the fault contract v2.</summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        protected static FaultContractV2 GetFaultContractV2(Exception exception)
            => GetFaultExceptionDetail<FaultContractV2>(exception);

        /// <summary>Gets the fault exception detail.</summary>
        /// <typeparam name="TDetail">The type of the detail.</typeparam>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        protected static TDetail GetFaultExceptionDetail<TDetail>(Exception exception)
            where TDetail : class
        {
            if (exception == null)
            {
                return null;
            }

            var exceptionType = exception.GetType();
            if (!exceptionType.IsGenericType || exceptionType.GetGenericTypeDefinition() != typeof(FaultException<>))
            {
                return null;
            }

            return ((dynamic)exception).Detail as TDetail;
        }

        /// <summary>Gets the fault message.</summary>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        protected static string GetMessage(Exception exception)
        {
            return GetValue<string>(exception, string.Empty,
                f => f.ErrorMessage,
                c => c.ErrorMessage,
                e => e.Message);
        }

        /// <summary>Gets the value of specified source or default value if the value cannot be resolved..</summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="faultContractV1ValueGetter">The fault contract v1 value getter.</param>
        /// <param name="faultContractV2ValueGetter">The fault contract v2 value getter.</param>
        /// <param name="commonExceptionValueGetter">The common exception value getter.</param>
        /// <returns></returns>
        protected static TValue GetValue<TValue>(Exception source, TValue defaultValue,
            Func<FaultContract, TValue> faultContractV1ValueGetter,
            Func<FaultContractV2, TValue> faultContractV2ValueGetter,
            Func<CommonException, TValue> commonExceptionValueGetter)
        {
            if (TryGetValue<FaultContract, TValue>(GetFaultContractV1(source), faultContractV1ValueGetter, out var value))
            {
                return value;
            }

            if (TryGetValue<FaultContractV2, TValue>(GetFaultContractV2(source), faultContractV2ValueGetter, out value))
            {
                return value;
            }

            if (TryGetValue<CommonException, TValue>(GetAs<CommonException>(source), commonExceptionValueGetter, out value))
            {
                return value;
            }

            return defaultValue;
        }

        /// <summary>Tries to get the value from specified source delegate.</summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="valueGetter">The value getter.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        protected static bool TryGetValue<TSource, TValue>(TSource source, Func<TSource, TValue> valueGetter, out TValue value)
            where TSource : class
        {
            // ReSharper disable once ConvertIfStatementToReturnStatement
            if (source == null || valueGetter == null)
            {
                value = default;
                return false;
            }

            value = valueGetter(source);

            return !EqualityComparer<TValue>.Default.Equals(value, default(TValue));
        }
    }
}
