/*
 * Claim type URIs used as the Type of System.Security.Claims.Claim objects across the platform.
 * They are const, so every value is compiled into calling assemblies, and editing one requires
 * rebuilding all consumers. Claims already issued keep the old string. The values are verbatim
 * literals, so no escaping applies. The member names are only labels and can be renamed freely,
 * but the string values form the contract between issuers and readers.
 */
namespace PRIVITIA.Welfare.Common.Security.Claims
{
    public static class WEClaimTypes
    {
        /// <summary>
        /// Almost every value shares one schema prefix and date segment and differs only in the
        /// final path segment. Compare whole strings, not just the last segment.
        /// </summary>
        public const string AccessToken = @"http://schemas.welfarelabs.net/2013/03/identity/claims/accesstoken";
        public const string Action = @"http://schemas.welfarelabs.net/2013/03/identity/claims/action";
        public const string ActualUpn = @"http://schemas.welfarelabs.net/2013/03/identity/claims/actualupn";
        public const string ApiConsumer = @"http://schemas.welfarelabs.net/2013/03/identity/claims/apiconsumer";
        public const string BluetoothAddress = @"http://schemas.welfarelabs.net/2013/03/identity/claims/bluetoothaddress";
        /// <summary>
        /// Some final segments are camel-cased and others are all lower case. Casing is part of the
        /// value, so it must be kept exactly as written.
        /// </summary>
        public const string CaseworkerFullName = @"http://schemas.welfarelabs.net/2013/03/identity/claims/caseworkerFullName";
        public const string CaseworkerId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/caseworkerid";
        public const string CaseworkerPersonId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/caseworkerPersonId";
        public const string Controller = @"http://schemas.welfarelabs.net/2013/03/identity/claims/controller";
        public const string Delegate = @"http://schemas.welfarelabs.net/2013/03/identity/claims/delegate";
        /// <summary>
        /// This holds the same concept as JwtClaimNames.DomainId but with a URI value. Code that
        /// moves claims between the two forms must translate the names explicitly.
        /// </summary>
        public const string DomainId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/domainid";
        public const string DeviceId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/deviceid";
        public const string EmploymentTitle = @"http://schemas.welfarelabs.net/2013/03/identity/claims/employmenttitle";
        public const string Function = @"http://schemas.welfarelabs.net/2013/03/identity/claims/function";
        public const string Group = @"http://schemas.welfarelabs.net/2013/03/identity/claims/group";
        public const string IdentityKey = @"http://schemas.welfarelabs.net/2013/03/identity/claims/identitykey";
        public const string IdentityKnownBy = @"http://schemas.welfarelabs.net/2013/03/identity/claims/identityknownby";
        public const string IpSessionId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/ipsessionid";
        public const string LoggedInUser = @"http://schemas.welfarelabs.net/2013/03/identity/claims/loggedInUser";
        public const string PersonId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/personid";
        public const string PersonName = @"http://schemas.welfarelabs.net/2013/03/identity/claims/personname";
        public const string Phone = @"http://schemas.welfarelabs.net/2013/03/identity/claims/phone";
        public const string ProviderPersonnelName = @"http://schemas.welfarelabs.net/2013/03/identity/claims/providerpersonnelname";
        public const string ProviderPersonnelId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/providerpersonnelid";
        public const string ProviderUnitId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/providerUnitId";
        public const string ProviderUnitIds = @"http://schemas.welfarelabs.net/2013/03/identity/claims/providerUnitIds";
        public const string ProviderUnitName = @"http://schemas.welfarelabs.net/2013/03/identity/claims/providerUnitName";
        public const string RemoteIpAddress = @"http://schemas.welfarelabs.net/2013/03/identity/claims/remoteipaddress";
        public const string SelectedProviderRole = @"http://schemas.welfarelabs.net/2013/03/identity/claims/selectedproviderrole";
        public const string Signature = @"http://schemas.welfarelabs.net/2013/03/identity/claims/signature";
        public const string Title = @"http://schemas.welfarelabs.net/2013/03/identity/claims/title";
        /// <summary>
        /// The TSS group shares the common prefix and differs only by segment, so each member is
        /// distinguished solely by its final segment.
        /// </summary>
        public const string TSSUserId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/tssuserid";
        public const string TSSPersonName = @"http://schemas.welfarelabs.net/2013/03/identity/claims/tsspersonname";
        public const string TSSUserDescription = @"http://schemas.welfarelabs.net/2013/03/identity/claims/tssuserdescription";
        public const string TSSSsn = @"http://schemas.welfarelabs.net/2013/03/identity/claims/tssssn";
        public const string TSSRole = @"http://schemas.welfarelabs.net/2013/03/identity/claims/tssrole";
        public const string TSSUserHsaId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/tssuserhsaid";
        /// <summary>
        /// This is the only value under a different host and path. It must not be rewritten to the
        /// common prefix, or it will stop matching claims that carry it.
        /// </summary>
        public const string Uri = @"http://schemas.xmlsoap.org/ws/2005/05/identity/claims/uri";
                
        /// <summary>
        /// These values are added after the main list but use the same prefix and date segment as
        /// the members above.
        /// </summary>
        public const string ImpersonatedPersonId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/impersonatedPersonId";
        public const string LevelOfAssurance = @"http://schemas.welfarelabs.net/2013/03/identity/claims/levelofassurance";
        public const string ExternalDomainId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/externaldomainid";
        public const string AuthenticationContext = @"http://schemas.welfarelabs.net/2013/03/identity/claims/authenticationContext";
        public const string AuthorizationContext = @"http://schemas.welfarelabs.net/2013/03/identity/claims/authorizationContext";
        public const string ProtectionLevel = @"http://schemas.welfarelabs.net/2013/03/identity/claims/protectionLevel";

        /// <summary>
        /// This uses a different date segment in its path from every other value here. Two types
        /// with similar endings can therefore still differ.
        /// </summary>
        public const string ActAs = @"http://schemas.welfarelabs.net/2020/07/identity/claims/actas";

        /// <summary>
        /// This value is stored as a single claim type whose segment ends in a plural. The file
        /// does not define how several ids are carried within it.
        /// </summary>
        public const string SocialBoardIds = @"http://schemas.welfarelabs.net/2013/03/identity/claims/socialboardids";

        /// <summary>
        /// This client group mixes camel-cased segments with the all-lower-case userlocked and
        /// federationprofile segments, so copy each value exactly.
        /// </summary>
        public const string ClientFirstName = @"http://schemas.welfarelabs.net/2013/03/identity/claims/clientFirstName";
        public const string ClientLastName = @"http://schemas.welfarelabs.net/2013/03/identity/claims/clientLastName";
        public const string ClientId = @"http://schemas.welfarelabs.net/2013/03/identity/claims/clientId";
        public const string UserLocked = @"http://schemas.welfarelabs.net/2013/03/identity/claims/userlocked";
        public const string FederationProfile = @"http://schemas.welfarelabs.net/2013/03/identity/claims/federationprofile";
    }
}
