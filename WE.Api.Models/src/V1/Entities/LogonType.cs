namespace WE.Api.Models.V1.Entities
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents logon type.
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public enum LogonType
    {
        /// <summary>
        /// Certificate
        /// </summary>
        [EnumMember]
        Certificate = 0,

        /// <summary>
        /// External Authentication Service 
        /// </summary>
        [EnumMember]
        External = 1,

        /// <summary>
        /// Identity provider (OpenID Connect)
        /// </summary>
        [EnumMember]
        Idp = 2,

        /// <summary>
        /// Token
        /// </summary>
        [EnumMember]
        Token = 3,

        /// <summary>
        /// Bramezo Smart Secure
        /// </summary>
        [EnumMember]
        Tss = 4
    }
}
