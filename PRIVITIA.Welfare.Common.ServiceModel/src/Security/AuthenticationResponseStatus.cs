using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
    /// <summary>Result indicator for an authentication attempt.</summary>
    [DataContract]
    public enum AuthenticationResponseStatus
    {
        /// <summary>Authentication failed. Input is a failure candidate; the application should retry.</summary>
        [EnumMember]
        Failure = 0,

        /// <summary>Authentication was success. If input included a validation URL, probe should redirect to that.</summary>
        [EnumMember]
        Success = 1,

        /// <summary>
        /// An expired password is reported for authentication. The application should engage a change password
        /// dialog, and include the original authentication message in the request.
        /// </summary>
        [EnumMember]
        PasswordExpired = 2,

        /// <summary>
        /// Authentication failed due to a server error - an edge case, relating to an un-handled exception and
        /// other uncommon events. A user shouldn't find themselves triggering this condition.
        /// </summary>
        [EnumMember]
        UnknownError = 3,

        /// <summary>Same as <see cref="Failure"/>: the credentials were not accepted.</summary>
        InvalidCredentials = Failure,

        /// <summary>Same as <see cref="UnknownError"/>.</summary>
        Error = UnknownError
    }
}
