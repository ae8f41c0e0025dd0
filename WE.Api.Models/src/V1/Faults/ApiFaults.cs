using WE.Api.Models.Extensions;

namespace WE.Api.Models.V1.Faults
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Provides methods for creating strongly typed API faults.
    /// </summary>
    public static class ApiFaults
    {
        /// <summary>
        /// Creates a new API fault indicating that access is denied.
        /// </summary>
        /// <param name="message"> The fault message. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault AccessDenied(string message = null)
        {
            return new ApiFault(ErrorCode.AccessDenied, message ?? "Access is denied.");
        }

        /// <summary>
        /// Creates a new API fault indicating that authentication has failed.
        /// </summary>
        /// <param name="message"> The fault message. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault AuthenticationFailed(string message = null)
        {
            return new ApiFault(ErrorCode.AuthenticationFailed, message ?? "Authentication failed.");
        }

        /// <summary>
        /// Creates a new API fault indicating that duplicate argument value has been specified.
        /// </summary>
        /// <param name="argument"> The argument name. </param>
        /// <param name="detailMessage"> Specifies the detail message of the fault. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault DuplicateArgument(string argument, string detailMessage = null)
        {
            if (string.IsNullOrEmpty(argument))
                return new ApiFault(ErrorCode.BadRequest, detailMessage ?? "Duplicate argument.");
            if (!string.IsNullOrEmpty(detailMessage))
                return new ApiFault(ErrorCode.BadRequest, $"Duplicate argument: {argument}. {detailMessage}");
            return new ApiFault(ErrorCode.BadRequest, $"Duplicate argument: {argument}");
        }

        /// <summary>
        /// Creates a new API fault indicating that an argument value is invalid.
        /// </summary>
        /// <param name="argument"> The argument name. </param>
        /// <param name="detailMessage"> Specifies the detail message of the fault. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault InvalidArgument(string argument, string detailMessage = null)
        {
            if(string.IsNullOrEmpty(argument))
                return new ApiFault(ErrorCode.BadRequest, detailMessage ?? "Invalid argument.");
            if (!string.IsNullOrEmpty(detailMessage))
                return new ApiFault(ErrorCode.BadRequest, $"Invalid argument: {argument}. {detailMessage}");
            return new ApiFault(ErrorCode.BadRequest, $"Invalid argument: {argument}");
        }

        /// <summary>
        /// Creates a new API fault indicating that an argument value has invalid format.
        /// </summary>
        /// <param name="argument"> The argument name. </param>
        /// <param name="validFormat"> The valid argument format. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault InvalidArgumentFormat(string argument, string validFormat)
        {
            return new ApiFault(ErrorCode.BadRequest, $"Invalid argument format: {argument}. Valid format: {validFormat}");
        }

        /// <summary>
        /// Creates a new API fault indicating that an entity is invalid.
        /// </summary>
        /// <param name="validationResults"> Collection of invalid values. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault InvalidEntity(IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> validationResults)
        {
            validationResults = validationResults ?? Enumerable.Empty<System.ComponentModel.DataAnnotations.ValidationResult>();
            return InvalidEntity(validationResults.Select(vr => vr.ErrorMessage).JoinMessages());
        }

        /// <summary>
        /// Creates a new API fault indicating that an entity is invalid.
        /// </summary>
        /// <param name="detailMessage"> Specifies the detail message of the fault. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault InvalidEntity(string detailMessage = null)
        {
            if (!string.IsNullOrEmpty(detailMessage))
                return new ApiFault(ErrorCode.BadRequest, "Invalid entity: " + detailMessage);
            return new ApiFault(ErrorCode.BadRequest, "Invalid entity.");
        }

        /// <summary>
        /// Creates a new API fault indicating that invalid value(s) has been specified.
        /// </summary>
        /// <param name="value"> The argument name. </param>
        /// <param name="message"> Specifies the detail message of the fault. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault InvalidValues(string value, string message)
        {
            return new ApiFault(ErrorCode.BadRequest, $"Invalid values: {value}, {message}");
        }

        /// <summary>
        /// Creates a new API fault indicating that a faulty query has been specified.
        /// </summary>
        /// <param name="message"> The message. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault QueryFault(string message)
        {
            return new ApiFault(ErrorCode.BadRequest, message);
        }

        /// <summary>
        /// Creates a new API fault indicating that a required argument is missing.
        /// </summary>
        /// <param name="argument"> The argument name. </param>
        /// <param name="detailMessage"> Specifies the detail message of the fault. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault RequiredArgument(string argument, string detailMessage = null)
        {
            if (string.IsNullOrEmpty(argument))
                return new ApiFault(ErrorCode.BadRequest, detailMessage ?? "Required argument.");
            if (!string.IsNullOrEmpty(detailMessage))
                return new ApiFault(ErrorCode.BadRequest, $"Required argument: {argument}. {detailMessage}");
            return new ApiFault(ErrorCode.BadRequest, $"Required argument: {argument}");
        }

        /// <summary>
        /// Creates a new API fault indicating that a feature is not enabled.
        /// </summary>
        /// <param name="featureId"> The feature id. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault FeatureNotEnabled(string featureId = null)
        {
            if (!string.IsNullOrEmpty(featureId))
                return new ApiFault(ErrorCode.FeatureNotEnabled, $"This feature is not enabled. Feature ID: {featureId}");

            return new ApiFault(ErrorCode.FeatureNotEnabled, "This feature is not enabled.");
        }

        /// <summary>
        /// Creates a new API fault indicating that an internal error has occurred.
        /// </summary>
        /// <param name="message"> The fault message. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault InternalServerError(string message = null)
        {
            return new ApiFault(ErrorCode.InternalServerError, message ?? "Internal server error.");
        }

        /// <summary>
        /// Creates a new API fault indicating that a resource could not be found.
        /// </summary>
        /// <param name="resource"> The resource name. </param>
        /// <param name="detailMessage"> The fault detail message. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault NotFound(string resource = null, string detailMessage = null)
        {
            if (string.IsNullOrEmpty(resource))
                return new ApiFault(ErrorCode.NotFound, detailMessage ?? "Not found.");
            if (!string.IsNullOrEmpty(detailMessage))
                return new ApiFault(ErrorCode.NotFound, $"Not found: {resource}. {detailMessage}");
            return new ApiFault(ErrorCode.NotFound, $"Not found: {resource}");
        }

        /// <summary>
        /// Creates a new API fault indicating that the domain is unknown.
        /// </summary>
        /// <param name="domainId"> The domain id. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault UnknownDomain(string domainId)
        {
            if (!string.IsNullOrEmpty(domainId))
                return new ApiFault(ErrorCode.NotFound, $"Unknown domain: {domainId}");
            return new ApiFault(ErrorCode.NotFound, $"Unknown domain.");
        }

        /// <summary>
        /// Creates a new API fault indicating that the requested API method is not implemented.
        /// </summary>
        /// <param name="message"> The message. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault NotImplemented(string message = null)
        {
            if (!string.IsNullOrEmpty(message))
                return new ApiFault(ErrorCode.NotImplemented, message);
            return new ApiFault(ErrorCode.NotImplemented, "Requested API/method/operation/parameter is not implemented yet.");
        }

        /// <summary>
        /// Creates a new API fault indicating that the requested API method is not supported.
        /// </summary>
        /// <param name="message"> The message. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault NotSupported(string message = null)
        {
            if (!string.IsNullOrEmpty(message))
                return new ApiFault(ErrorCode.NotSupported, message);
            return new ApiFault(ErrorCode.NotSupported, "Requested API/method/operation/parameter is not supported yet.");
        }

        /// <summary>
        /// Creates a new API fault indicating that the service is temporarily unavailable.
        /// </summary>
        /// <param name="detailMessage"> The message. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault ServiceUnavailable(string detailMessage = null)
        {
            if (!string.IsNullOrEmpty(detailMessage))
                return new ApiFault(ErrorCode.ServiceUnavailable, "The service is temporarily unavailable at the moment due to high load or maintenance. " + detailMessage);
            return new ApiFault(ErrorCode.ServiceUnavailable, "The service is temporarily unavailable at the moment due to high load or maintenance.");
        }

        /// <summary>
        /// Creates a new API fault indicating that the operation has been timed out.
        /// </summary>
        /// <param name="detailMessage"> The message. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault Timeout(string detailMessage = null)
        {
            if (!string.IsNullOrEmpty(detailMessage))
                return new ApiFault(ErrorCode.Timeout, "The operation has timed out. Try to reduce the scope of operation, e.g. by using filter parameters or by dividing the operation into smaller parts. " + detailMessage);
            return new ApiFault(ErrorCode.Timeout, "The operation has timed out. Try to reduce the scope of operation, e.g. by using filter parameters or by dividing the operation into smaller parts.");
        }

        /// <summary>
        /// Creates a new API fault indicating that an unsupported media type has been specified.
        /// </summary>
        /// <param name="mediaType"> The unsupported media type. </param>
        /// <param name="supportedMediaTypes"> An array of supported media types. </param>
        /// <returns> ApiFault. </returns>
        public static ApiFault UnsupportedMediaType(string mediaType, params string[] supportedMediaTypes)
        {
            if (supportedMediaTypes == null || supportedMediaTypes.Length == 0)
            {
                if (!string.IsNullOrEmpty(mediaType))
                    return new ApiFault(ErrorCode.UnsupportedMediaType, "Unsupported media type: " + mediaType);
                return new ApiFault(ErrorCode.UnsupportedMediaType, "Unsupported media type.");
            }
            return new ApiFault(ErrorCode.UnsupportedMediaType, "Unsupported media type: " + mediaType + ". Supported media types: " + string.Join(",", supportedMediaTypes));
        }
    }
}
