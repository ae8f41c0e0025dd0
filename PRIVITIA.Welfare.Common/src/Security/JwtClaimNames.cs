/*
 * Short string names for claims carried in JWT payloads. They are const, so their values are
 * compiled into every calling assembly, and changing one requires rebuilding those callers.
 * Several names also appear in WEClaimTypes, but there they hold URI values, so the two sets are
 * not interchangeable.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    public static class JwtClaimNames
    {
        /// <summary>
        /// This first group uses the registered JWT and common identity claim names that other
        /// token libraries also read and write.
        /// </summary>
        public const string Audience = "aud";
        public const string ExpirationTime = "exp";
        public const string FamilyName = "family_name";
        public const string FullName = "name";
        public const string GivenName = "given_name";
        public const string IssuedAt = "iat";
        public const string Issuer = "iss";
        public const string JwtId = "jti";
        public const string NotBefore = "nbf";
        public const string Subject = "sub";
        public const string AuthenticationMethodsReference = "amr";
        public const string Email = "email";

        /// <summary>
        /// These platform-specific names live in the same payload, so a new name must not collide
        /// with any existing value.
        /// </summary>
        public const string DomainId = "domain_id";
        public const string FederationProfile = "federation_profile";
        public const string IdentityKey = "id_key";
        public const string IdpMethod = "idp_method";
        public const string IpSessionId = "idp_sid";
        public const string LevelOfAssurance = "loa";
        public const string PersonId = "person_id";
        public const string RemoteIpAddress = "remote_ip_addr";
        public const string RuntimeContext = "rt_ctx";
        public const string SecurityActor = "sec_act";
        public const string SecurityDomainId = "sec_domain_id";
        public const string TssUserId = "tss_user_id";

        /// <summary>
        /// Any change to these values alters what existing tokens are matched against.
        /// </summary>
        public const string UserName = "user_name";
        public const string UserPrincipalName = "upn";        
    }
}
