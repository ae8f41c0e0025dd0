namespace WE.Api.Models.V1.Faults
{
    using System.Net;
    using System.Runtime.Serialization;

    using WE.Api.Models.Interfaces;

    /// <summary>
    /// Represents an API specific fault.
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public class ApiFault : IApiFault
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApiFault"/> class.
        /// </summary>
        public ApiFault() : this(ErrorCode.InternalServerError)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiFault"/> class.
        /// </summary>
        /// <param name="code"> The error code. </param>
        /// <param name="message"> The error message. </param>
        /// <param name="correlationId"> The error correlation identifier. </param>
        public ApiFault(ErrorCode code, string message = null, string correlationId = null)
            : this(GetHttpStatusCode(code), code.ToString(), message, correlationId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiFault"/> class.
        /// </summary>
        /// <param name="status"> The HTTP status code. </param>
        /// <param name="message"> The error message. </param>
        /// <param name="correlationId"> The error correlation identifier. </param>
        public ApiFault(HttpStatusCode status, string message = null, string correlationId = null)
            : this(status, GetCode(status).ToString(), message, correlationId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiFault"/> class.
        /// </summary>
        /// <param name="status"> The HTTP status code. </param>
        /// <param name="code"> The error code. </param>
        /// <param name="message"> The error message. </param>
        /// <param name="correlationId"> The error correlation identifier. </param>
        public ApiFault(HttpStatusCode status, string code, string message, string correlationId)
        {
            this.Status = (int)status;
            this.Code = code;
            this.Message = message;
            this.CorrelationId = correlationId;
        }

        /// <summary>
        /// Gets or sets HTTP status code.
        /// </summary>
        [DataMember]
        public int Status { get; set; }

        /// <summary>
        /// Gets or sets error code.
        /// </summary>
        [DataMember]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets error message.
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets error correlation ID.
        /// </summary>
        [DataMember]
        public string CorrelationId { get; set; }

        /// <summary>
        /// Gets the application error code corresponding to the given HTTP status code.
        /// </summary>
        /// <param name="status"> Http status code. </param>
        /// <returns> Error code. </returns>
        private static ErrorCode GetCode(HttpStatusCode status)
        {
            switch (status)
            {
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.PaymentRequired:
                case HttpStatusCode.MethodNotAllowed:
                case HttpStatusCode.NotAcceptable:
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.Conflict:
                case HttpStatusCode.Gone:
                case HttpStatusCode.LengthRequired:
                case HttpStatusCode.PreconditionFailed:
                case HttpStatusCode.RequestEntityTooLarge:
                case HttpStatusCode.RequestUriTooLong:
                case HttpStatusCode.RequestedRangeNotSatisfiable:
                case HttpStatusCode.ExpectationFailed:
                case HttpStatusCode.UpgradeRequired:
                    return ErrorCode.BadRequest;
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.ProxyAuthenticationRequired:
                    return ErrorCode.AuthenticationFailed;
                case HttpStatusCode.Forbidden:
                    return ErrorCode.AccessDenied;
                case HttpStatusCode.NotFound:
                    return ErrorCode.NotFound;
                case HttpStatusCode.UnsupportedMediaType:
                    return ErrorCode.UnsupportedMediaType;
                case HttpStatusCode.InternalServerError:
                    return ErrorCode.InternalServerError;
                case HttpStatusCode.NotImplemented:
                    return ErrorCode.NotImplemented;
                default:
                    return ErrorCode.InternalServerError;
            }
        }

        /// <summary>
        /// Gets HTTP status code corresponding to the error code.
        /// </summary>
        /// <param name="code"> Error code. </param>
        /// <returns> Http status code. </returns>
        private static HttpStatusCode GetHttpStatusCode(ErrorCode code)
        {
            switch (code)
            {
                case ErrorCode.BadRequest:
                    return HttpStatusCode.BadRequest;
                case ErrorCode.AuthenticationFailed:
                    return HttpStatusCode.Unauthorized;
                case ErrorCode.AccessDenied:
                case ErrorCode.FeatureNotEnabled:
                    return HttpStatusCode.Forbidden;
                case ErrorCode.NotFound:
                    return HttpStatusCode.NotFound;
                case ErrorCode.UnsupportedMediaType:
                    return HttpStatusCode.UnsupportedMediaType;
                case ErrorCode.InternalServerError:
                    return HttpStatusCode.InternalServerError;
                case ErrorCode.NotImplemented:
                case ErrorCode.NotSupported:
                    return HttpStatusCode.NotImplemented;
                case ErrorCode.ServiceUnavailable:
                    return HttpStatusCode.ServiceUnavailable;
                case ErrorCode.Timeout:
                    return HttpStatusCode.GatewayTimeout;
                default:
                    return HttpStatusCode.InternalServerError;
            }
        }
    }
}
