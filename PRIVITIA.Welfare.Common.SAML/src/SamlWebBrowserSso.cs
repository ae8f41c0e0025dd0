using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using PRIVITIA.Welfare.Common.Configuration;
using SAML2.Assertions;
using SAML2.Protocols;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.MemoryCache.Client;
using PRIVITIA.Welfare.Common.SAML.Entities;
using System.Deployment.Internal.CodeSigning;
using System.Security.Cryptography.Xml;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.Web;
using CacheWrap = PRIVITIA.Welfare.Common.MemoryCache.Client.CacheWrap;

// ReSharper disable CheckNamespace

namespace PRIVITIA.Welfare.Common.SAML
{
    /// <summary>
    /// Handles SAML Web Browser SSO
    /// </summary>
    public class SamlWebBrowserSso : ISamlWebBrowserSso
    {
        private readonly string _metaDomain;
        private readonly string _federationProfile;
        private readonly SamlContext _context;
        private readonly ISysLogBase _log;
        private readonly IFeatureControl _featureControl;

        /// <summary>
        /// The loaded SAML authentication response.
        /// </summary>
        private SamlAuthnResponse SamlAuthnResponse { get; set; }

        /// <summary>
        /// Saml metadata that identifies a SAML service, the consumer of SAML assertions.
        /// </summary>
        private ISamlSpMetadata SpMetadata { get; }

        /// <summary>
        /// The Saml metadata that identifies a SAML IDP, the producer of SAML assertions.
        /// </summary>
        private ISamlIdpMetadata IdpMetadata { get; }

        /// <summary>
        /// Additional options related to SAML Response verification.
        /// </summary>
        private SamlResponseVerification SamlResponseExtraVerification { get; }

        /// <summary>
        /// An optional ICache2 instance used to keep track of previously received SAML response ids
        /// to prevent SAML response replay.
        /// If you leave the cache object as null the cache will be created for you.
        /// </summary>
        private ICache2 Cache { get; }

        /// <summary>
        /// Gets the post address
        /// </summary>
        public string HttpPostAddress { get { return IdpMetadata.HttpPostServiceUri; } }

        /// <summary>
        /// Gets the redirect address
        /// </summary>
        public string HttpRedirectAddress { get { return IdpMetadata.HttpRedirectServiceUri; } }

        /// <summary>
        /// Gets the SAML Request Logout Post address
        /// </summary>
        public string HttpPostRequestLogoutAddress { get { return IdpMetadata.HttpPostRequestLogoutServiceUri; } }

        /// <summary>
        /// Gets the SAML Request Logout Redirect address
        /// </summary>
        public string HttpRedirectRequestLogoutAddress { get { return IdpMetadata.HttpRedirectRequestLogoutServiceUri; } }

        /// <summary>
        /// Gets the SAML Response Logout Post address
        /// </summary>
        public string HttpPostResponseLogoutAddress { get { return IdpMetadata.HttpPostResponseLogoutServiceUri; } }

        /// <summary>
        /// Gets the SAML Response Logout Redirect address
        /// </summary>
        public string HttpRedirectResponseLogoutAddress { get { return IdpMetadata.HttpRedirectResponseLogoutServiceUri; } }

        /// <summary>
        /// Gets the SAML assertion
        /// </summary>
        public SamlAssertion SamlAssertion
        {
            get
            {
                var log = new SysLog("SAMLAuthentication", _metaDomain);
                var federationProfile = SamlConfigurationHelper.GetFederationProfile(_metaDomain, _federationProfile);
                return new SamlAssertion(SamlAuthnResponse.Assertion, log, federationProfile.SamlUserResponseAttributes); ;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="metaDomain">Meta domain used to identify account</param>
        /// <param name="federationProfile">Name of configured federation to use</param>
        /// <param name="context">An instance implementing, IDateTimeService (typically OnlineContext)</param>
        /// <param name="entityId">Identifier tied to a specific SP which will handle the SAML response</param>
        /// <param name="cache">An optional ICache2 instance used to keep track of previously received SAML response ids
        /// to prevent SAML response replay.
        /// If you leave the cache object as null the cache will be created for you.</param>
        /// <param name="idPMetadata"></param>
        /// <param name="spMetadata"></param>
        /// <param name="log"></param>
        /// <param name="featureControl"></param>
        public SamlWebBrowserSso(string metaDomain, string federationProfile, SamlContext context, string entityId=null, ICache2 cache=null, ISamlIdpMetadata idPMetadata=null, ISamlSpMetadata spMetadata=null, ISysLogBase log=null, IFeatureControl featureControl=null)
        {
            _metaDomain = metaDomain;
            _context = context;
            _log = log ?? new SysLog("PRIVITIA.Welfare.Common.SAML.SamlSpMetadata", _metaDomain);
            _featureControl = featureControl ?? new FeatureControlImpl();
            _federationProfile = federationProfile;

            SpMetadata = spMetadata ?? new SamlSpMetadata(_log, SamlSpMetadataConfig.Create(_metaDomain, federationProfile), _context.Store, _metaDomain);

            var idpMetadataLocation = SamlIdpMetadataConfig.Create(_metaDomain, federationProfile);

            IdpMetadata = idPMetadata ?? new SamlIdpMetadata(idpMetadataLocation, entityId: entityId ?? "");

            _log.ReportDebug("Established Idp metadata based on " + idpMetadataLocation.IdpMetadataUri);

            // Check config for saml quirks mode
            if (ConfigurationManager.GetReader(_metaDomain).TryGetBool("Common.Web.IDP.Federation.SAMLResponseQuirks", out var quirks) && quirks)
            {
                SamlResponseExtraVerification |= SamlResponseVerification.Quirks;
            }

            Cache = cache;
        }

        /// <summary>
        /// Checks if idp has post binding
        /// </summary>
        /// <returns>True if idp has post binding, false otherwise</returns>
        public bool HasPostBinding()
        {

            try
            {
                return !string.IsNullOrEmpty(IdpMetadata.HttpPostServiceUri);
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Check is Idp has Redirect Binding
        /// </summary>
        /// <returns>True if Idp has Redirect Binding, false otherwise</returns>
        public bool HasRedirectBinding()
        {
            try
            {
                return !string.IsNullOrEmpty(IdpMetadata.HttpRedirectServiceUri);
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Checks if Logout Request Post is supported
        /// </summary>
        /// <returns></returns>
        public bool HasLogoutPostBinding()
        {
            try
            {
                return !string.IsNullOrEmpty(IdpMetadata.HttpPostRequestLogoutServiceUri);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Checks if Logout Request Redirect is supported
        /// </summary>
        /// <returns></returns>
        public bool HasLogoutRedirectBinding()
        {
            try
            {
                return !string.IsNullOrEmpty(IdpMetadata.HttpRedirectRequestLogoutServiceUri);
            }
            catch (Exception)
            {
            }
            return false;
        }

        private bool ExcludeKeyInfo => _featureControl.HasFeature(_metaDomain, "SAML_ExludeKeyInfoInTickets");

        /// <summary>
        /// Creates a SAML Logout Request with HTTP Post Binding
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns>SAML Logout Request with HTTP Post Binding</returns>
        public SamlLogoutRequest CreateSamlPostLogoutRequest(Dictionary<string, string> userInfo)
        {
            return new SamlLogoutRequest(SpMetadata, IdpMetadata, userInfo, SamlBinding.Post, ExcludeKeyInfo);
        }

        /// <summary>
        /// Creates a SAML Logout Request with HTTP Redirect Binding
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns>SAML Post Redirect with Redirect Binding</returns>
        public SamlLogoutRequest CreateSamlRedirectLogoutRequest(Dictionary<string, string> userInfo)
        {
            return new SamlLogoutRequest(SpMetadata, IdpMetadata, userInfo, SamlBinding.Redirect, ExcludeKeyInfo);
        }

        /// <summary>
        /// Creates a SAML AuthnRequest with HTTP Post Binding
        /// </summary>
        /// <param name="force">Force re-authentication</param>
        /// <returns>SAML AuthnRequest with HTTP Post Binding</returns>
        public SamlAuthnRequest CreateSamlPostAuthnRequest(bool? force)
        {
            return new SamlAuthnRequest(SpMetadata, IdpMetadata, SamlBinding.Post, force, ExcludeKeyInfo);
        }

        /// <summary>
        /// Creates a SAML AuthnRequest with HTTP Redirect Binding
        /// </summary>
        /// <param name="force">Force re-authentication</param>
        /// <returns>SAML AuthnRequest with HTTP Redirect Binding</returns>
        public SamlAuthnRequest CreateSamlRedirectAuthnRequest(bool? force)
        {
            return new SamlAuthnRequest(SpMetadata, IdpMetadata, SamlBinding.Redirect, force, ExcludeKeyInfo);
        }

        /// <summary>
        /// Create a SAML Logout Response with HTTP Post Binding
        /// </summary>
        /// <param name="samlLogoutRequest">The SAML Logout Request</param>
        /// <returns>SAML Logout Response with HTTP Post Binding</returns>
        public SamlLogoutResponse GetSamlPostLogoutResponse(SamlLogoutRequest samlLogoutRequest)
        {
            return new SamlLogoutResponse(SpMetadata, IdpMetadata, samlLogoutRequest, SamlBinding.Post, ExcludeKeyInfo);
        }

        /// <summary>
        /// Loads a SAML response from its base64-encoded representation.
        /// If an Exception is thrown it will automatically be logged to disk and to the SAML service Log group.
        /// </summary>
        /// <param name="samlResponseb64">Response to process, base64 encoded</param>
        /// <param name="verification">Additional verification to perform</param>
        public void LoadSamlAuthnResponse(string samlResponseb64, SamlResponseVerification verification = SamlResponseVerification.Full)
        {
            verification |= SamlResponseExtraVerification;

            SamlAuthnResponse samlAuthnResponse;
            try
            {
                samlAuthnResponse = new SamlAuthnResponse(_log, IdpMetadata, SpMetadata, samlResponseb64, ExcludeKeyInfo, verification);
                if (verification.HasFlag(SamlResponseVerification.Replay))
                {
                    VerifyNoReplay(_log, samlAuthnResponse);
                }
            }
            catch (Exception e)
            {
                var logPath = SamlDocHelper.LogSamlResponseToDisk(samlResponseb64, _metaDomain, _context, out _);
                if (!string.IsNullOrEmpty(logPath))
                {
                    _log.AddInformation("LogPath", logPath);
                }

                foreach (var key in e.Data.Keys)
                {
                    var keyAsString = key?.ToString() ?? "(null)";
                    var valueAsString = e.Data[key]?.ToString() ?? "(null)";
                    _log.AddInformation("ExceptionData_"+keyAsString, valueAsString);
                }
                _log.ReportWarning("Failed to handle SAMLResponse due to: " + e.Message);
                throw;
            }

            SamlAuthnResponse = samlAuthnResponse;
        }

        /// <summary>
        /// Validated replay by looking for a cache value under the SAML Response Id in the configured cache.
        /// </summary>
        /// <param name="log">Log to write any error to</param>
        /// <param name="samlAuthnResponse">SAML authentication response to verify</param>
        private void VerifyNoReplay(ISysLogBase log, SamlAuthnResponse samlAuthnResponse)
        {
            var rsp = samlAuthnResponse.GetStatusResponse();

            // ID must exist
            if (string.IsNullOrEmpty(rsp.ID))
            {
                throw new SecurityException("SAML Response missing ID");
            }

            // Issue Instant must exist
            if (rsp.IssueInstant == DateTime.MinValue)
            {
                throw new SecurityException("SAML Response missing IssueInstant");
            }

            // Reject messages 1 hr in the future
            var now = _context.DateTime.Now;
            var futureTime = now + TimeSpan.FromHours(1);
            if (rsp.IssueInstant > futureTime)
            {
                string content = $@"IssueInstant: {rsp.IssueInstant}, Now: {_context.DateTime.Now}.";
                var exceptionId = log.ReportWarning("Invalid IssueInstant in SAML response.", content);
                throw new CommonException("Invalid IssueInstant in SAML response.", exceptionId);
            }

            if (!_featureControl.HasFeature(_metaDomain, "SAML_DisableDateConditions"))
            {
                // Check Assertion conditions
                if (samlAuthnResponse.Assertion.Conditions is ConditionsType conditions)
                {
                    TimeSpan timeSpan = new TimeSpan(0, 5, 0); //5 min

                    if (conditions.NotBeforeSpecified)
                    {
                        var nowUTC = _context.DateTime.UtcNow + timeSpan;
                        log.ReportDebug($"Checking SAML Assertion NotBeforeSpecified Condition: {conditions.NotBefore}, Now: {nowUTC}");
                        if (conditions.NotBefore > nowUTC)
                        {
                            string content = $"NotBefore: {conditions.NotBefore}, Now: {nowUTC} (UTC).";
                            var exceptionId = log.ReportWarning("Current time is before assertion NotBefore in SAML response.", content);
                            throw new DateBeforeConditionException(exceptionId);
                        }
                    }

                    if (conditions.NotOnOrAfterSpecified)
                    {
                        var nowUTC = _context.DateTime.UtcNow - timeSpan;
                        log.ReportDebug($"Checking SAML Assertion NotOnOrAfter Condition: {conditions.NotOnOrAfter}, Now: {nowUTC}");
                        if (conditions.NotOnOrAfter <= nowUTC)
                        {
                            string content = $"NotOnOrAfter: {conditions.NotOnOrAfter}, Now: {nowUTC} (UTC).";
                            var exceptionId = log.ReportWarning("Current time is on or after assertion NotOnOrAfter in SAML response.", content);
                            throw new DateOnOrAfterConditionException(exceptionId);
                        }
                    }

                    // theoretically if we supported audience restriction we would validate it here.
                }
            }

            var cache = Cache ?? new CacheWrap(ConfigurationManager.SystemDomain.DomainId, true);

            if (cache.Get(rsp.ID) != null)
            {
                string content = $@"IssueInstant: {rsp.IssueInstant}, Now: {_context.DateTime.UtcNow} (UTC), Id: {rsp.ID}.";

                var exceptionId = log.ReportWarning("Replay verification failed.", content);
                throw new RequestReplayException("Replay verification failed.", exceptionId);
            }

            cache.Set(rsp.ID, "Used", TimeSpan.FromHours(1));
        }
    }
}
