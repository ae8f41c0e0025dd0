namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public enum AuthenticationScheme
    {
        /// <summary>
        /// No authentication was required.
        /// </summary>
        None,
        /// <summary>
        /// Represents a secure token service identity provider.  This is a token
        /// from GetToken or IValidateToken.
        /// </summary>
        IdentityProvider,
        BasicAuthentication,
        TrustedTransport,
        /// <summary>
        /// Windows (SPNEGO) authentication over HTTP, with the UserId and Password of the execution context.
        /// </summary>
        SspiNegotiate,
        /// <summary>
        /// Same as <see cref="None"/>: no authentication.
        /// </summary>
        Anonymous = None
    }
}
