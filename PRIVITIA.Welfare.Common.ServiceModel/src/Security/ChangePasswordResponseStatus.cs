using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
    /// <summary>
    /// A status identifying the outcome of a change password attempt.
    /// </summary>
    [DataContract]
    public enum ChangePasswordResponseStatus
    {
        /// <summary>
        /// Change password failed.
        /// </summary>
        [EnumMember]
        Failure = 0,

        /// <summary>
        /// Change password was successful.
        /// </summary>
        [EnumMember]
        Success = 1,

        /// <summary>
        /// Change password failed because the new password violates the password policy.
        /// </summary>
        [EnumMember]
        PasswordPolicyViolation = 2,

        /// <summary>
        /// Change password failed because the new (and reused) password hasn't yet aged off for the account.
        /// </summary>
        [EnumMember]
        PasswordAlreadyUsed = 3,
    }
}
