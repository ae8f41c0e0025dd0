namespace WE.Api.Models.V1.Faults
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents error code.
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public enum ErrorCode
    {
        /// <summary>
        /// Access denied.
        /// </summary>
        [EnumMember]
        AccessDenied = 0,

        /// <summary>
        /// Authentication failed.
        /// </summary>
        [EnumMember]
        AuthenticationFailed = 1,

        /// <summary>
        /// Bad request.
        /// </summary>
        [EnumMember]
        BadRequest = 2,

        /// <summary>
        /// Feature not enabled.
        /// </summary>
        [EnumMember]
        FeatureNotEnabled = 3,

        /// <summary>
        /// Internal server error.
        /// </summary>
        [EnumMember]
        InternalServerError = 4,

        /// <summary>
        /// Not found.
        /// </summary>
        [EnumMember]
        NotFound = 5,

        /// <summary>
        /// A part of the application has not been implemented.
        /// </summary>
        [EnumMember]
        NotImplemented = 6,

        /// <summary>
        /// API method/operation/parameter is not supported.
        /// </summary>
        [EnumMember]
        NotSupported = 7,

        /// <summary>
        /// Service unavailable.
        /// </summary>
        [EnumMember]
        ServiceUnavailable = 8,

        /// <summary>
        /// The operation has timed out.
        /// </summary>
        [EnumMember]
        Timeout = 9,

        /// <summary>
        /// Unsupported media type.
        /// </summary>
        [EnumMember]
        UnsupportedMediaType = 10,
    }
}
