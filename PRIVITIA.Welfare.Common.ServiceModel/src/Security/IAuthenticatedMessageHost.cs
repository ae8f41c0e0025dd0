namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
    public interface IAuthenticatedMessageHost
    {
        /// <summary>
        /// This contains the encrypted SSO token.
        /// </summary>
        ArtifactData ArtifactData { get; set; }
        /// <summary>
        /// IP address of the client.
        /// </summary>
        string ClientIpAddr { get; set; }
        /// <summary>
        /// Contained encapsulated context.
        /// </summary>
        string AuthorizationContext { get; set; }
    }
}
