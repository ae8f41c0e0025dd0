/*
 * Acts as a SAML 2.0 service provider for web login and logout. On a GET it builds an
 * authentication request and sends the browser to the identity provider, either by writing a
 * POST-binding document into the response or by redirecting to a request URL. On a POST it
 * verifies the returned response and turns its assertion into a user-info dictionary. Between the
 * two legs the caller's query string travels as relay state: inline, under a random token in a
 * per-domain cache, or in the cache keyed by the request ID, chosen by feature flags, so
 * CreateRelayState and ResolveRelayState must see the same flags. Logout covers starting a logout,
 * receiving the provider's response, and answering a provider-initiated request in two passes
 * through a local logout page, with the pending request held in the cache for five minutes. Nested
 * person-identifier classes normalize identifiers so the diagnostic log filter can match a person
 * however the number is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;

using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.MemoryCache.Client;
using PRIVITIA.Welfare.Common.SAML.Entities;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.Validators;
using PRIVITIA.Welfare.Common.Web;
using PRIVITIA.Welfare.Common.Web.Helpers;
using PRIVITIA.Welfare.Common.Web.Security;
using CacheWrap = PRIVITIA.Welfare.Common.MemoryCache.Client.CacheWrap;

namespace PRIVITIA.Welfare.Common.SAML
{
    public class SAMLAuthentication : IWebAuthentication, IWebLogout
    {
        /// <summary>
        /// Supplies the certificate store (_context.Store) used for SP metadata and for building
        /// redirect-binding URLs, and is passed into every SamlWebBrowserSso built here.
        /// </summary>
        private readonly SamlContext _context;
        /// <summary>
        /// May be null. Each public entry point then creates a SecurityLog for the current domain.
        /// ResolveRelayState and CreateRelayState create their own SecurityLog in every case.
        /// </summary>
        private readonly ISysLogBase _log;
        /// <summary>
        /// Never null after construction, because the injection constructor substitutes
        /// FeatureControlImpl when none is given.
        /// </summary>
        private readonly IFeatureControl _featureControl;
        /// <summary>
        /// May be null. The logout path and the request-ID matching relay-state mode then create a
        /// CacheWrap for the domain. The token relay-state mode always uses a fresh CacheWrap and
        /// ignores this field.
        /// </summary>
        private readonly ICache2 _cache;
        /// <summary>
        /// May be null. In that case login calls read configuration through
        /// ConfigurationManager.GetReader for the domain of the call.
        /// </summary>
        private readonly IConfigurationReader2 _configurationReader;
        /// <summary>
        /// Generates the relay-state tokens and the random cache keys for pending logout requests.
        /// The parameterless constructor supplies a Crypto instance.
        /// </summary>
        private readonly ICrypto _crypto;

        /// <summary>
        /// Not readonly. The logout path fills it on first use and keeps it, so later logout calls
        /// on the same instance reuse the metadata built for the first domain and profile. The
        /// login GET path passes it through as is.
        /// </summary>
        private ISamlIdpMetadata _idPMetadata;
        /// <summary>
        /// Backing field for LogFilter, loaded lazily.
        /// </summary>
        private LogFilter _logFilter;

        /// <summary>
        /// Deserializes the diagnostic log filter once, from the system domain's configuration, and
        /// caches it on the instance. Person and domain lists are therefore system-level, whatever
        /// domain the request belongs to.
        /// </summary>
        private LogFilter LogFilter
        {
            get
            {
                if (_logFilter != null) return _logFilter;

                var confSerializer = new ConfigurationSerializer2(Configuration.ConfigurationManager.Instance, Configuration.ConfigurationManager.SystemDomainId);
                _logFilter = confSerializer.Deserialize<LogFilter>("Common.Web.IDP.Federation.LogFilter");
                return _logFilter;
            }
        }

        /// <summary>
        /// Used when nothing is injected: log, IdP metadata, cache and configuration reader are
        /// null and get defaults at the point of use. Only this constructor calls
        /// SignatureHelper.RegisterRsaSha256, as part of construction.
        /// </summary>
        public SAMLAuthentication()
            : this(new SamlContext(), null, null, null, null, null, new Crypto())
        {
            SignatureHelper.RegisterRsaSha256();
        }

        /// <summary>
        /// Injection constructor. Only featureControl is defaulted here; the other nulls are
        /// handled where each dependency is used. It does not register the RSA-SHA256 algorithm.
        /// </summary>
        public SAMLAuthentication(SamlContext context, ISysLogBase securityLog, ISamlIdpMetadata idPMetadata, IFeatureControl featureControl, ICache2 cache,
            IConfigurationReader2 cr, ICrypto crypto)
        {
            _context = context;
            _log = securityLog;
            _idPMetadata = idPMetadata;
            _featureControl = featureControl ?? new FeatureControlImpl();
            _cache = cache;
            _configurationReader = cr;
            _crypto = crypto;
        }

        /// <summary>
        /// IWebAuthentication.Execute(...)
        /// </summary>
        public bool Execute(HttpContext context, string domain, string actor, string federationProfile, out Dictionary<string, string> userInfo)
        {
            // Wraps the classic HttpContext in HttpContextWrap so both overloads share one
            // implementation.
            return Execute(new HttpContextWrap(context), domain, actor, federationProfile, out userInfo);
        }

        /// <summary>
        /// IWebAuthentication.Execute(...)
        /// </summary>
        public bool Execute(IHttpContext context, string domain, string actor, string federationProfile, out Dictionary<string, string> userInfo)
        {
            // Returns true when the browser has been sent on (GET, userInfo left empty) or when a
            // response was accepted and userInfo filled (POST). Returns false when the actor is
            // missing on GET, when the form has no SAMLResponse, or when an exception is caught on
            // the POST path. Any other HTTP method falls through to true with an empty userInfo.
            var metaDomain = domain;
            var securityLog = _log ?? new SecurityLog("SAMLAuthentication", metaDomain);
            // An empty federation profile falls back to the actor name. For example, actor "staff"
            // with no profile uses profile "staff" for every metadata lookup below.
            federationProfile = string.IsNullOrEmpty(federationProfile) ? actor : federationProfile;
            var spMetadataConfig = federationProfile == null
                ? SamlSpMetadataConfig.Create(metaDomain, null, null)
                : SamlSpMetadataConfig.Create(metaDomain, federationProfile, null);


            // SP metadata here only feeds the first, unverified parse of the posted response.
            var samlSpMetadata = new SamlSpMetadata(securityLog, spMetadataConfig, _context.Store, metaDomain);
            securityLog.ReportDebug("SAMLAuthentication.Execute called domain=" + domain + " actor=" + actor + ", federationprofile=" + federationProfile + ", HttpMethod=" + context.Request.HttpMethod);
            userInfo = new Dictionary<string, string>();

            var configuration = _configurationReader ?? ConfigurationManager.GetReader(metaDomain);

            if (context.Request.HttpMethod == "GET")
            {
                securityLog.ReportDebug("Login: Redirection process started");

                // qs is an editable copy of the incoming query that later becomes the relay state.
                // Every change made to it (returnUrl encoding here, idpForce removal in
                // CreateRelayState) changes what the POST leg gets back.
                var qs = new QueryString(context.Request.QueryString);
                if (qs.ContainsKey("returnUrl"))
                {
                    // returnUrl is URL-encoded one extra time before qs is serialized into the
                    // relay state.
                    qs["returnUrl"] = HttpUtility.UrlEncode(qs["returnUrl"]);
                }

                string onBehalfOf = null;
                // A GET login cannot proceed without an actor. The request details are logged and
                // false is returned without redirecting.
                if (string.IsNullOrEmpty(actor))
                {
                    securityLog.AddInformation("RequestMethod", context.Request.HttpMethod);
                    securityLog.AddInformation("RequestUrl", context.Request.Url?.OriginalString);
                    securityLog.AddInformation("Referrer", context.Request.UrlReferrer?.OriginalString);
                    securityLog.ReportError("Cannot continue SAML redirect because Actor not found as cookie or in querystring.");
                    return false;
                }
                var IDPorten = false;
                string entityId = null;

                // OnBehalfOf handling needs both the feature flag and a configuration key for the
                // current security runtime context and this actor that reads true. Because of
                // short-circuiting, IDPorten stays false when the flag is off or the key is
                // missing.
                if ((_featureControl.HasFeature(domain, "Configuration_SAML_IdPorten") && configuration.TryGetBool($"Common.Web.IDP.IdPorten.RuntimeContext.{SecurityRuntimeContext.GetCurrent()}.Actor.{actor}.Enabled", out IDPorten) && IDPorten))
                {
                    var confSerializer = new ConfigurationSerializer2(Configuration.ConfigurationManager.Instance, domain);
                    var idPortenConfig = confSerializer.Deserialize<IdPortenConfig>("Common.Web.IDP.IdPorten");
                    // Exactly one configured entry is used without asking. With several, the
                    // onbehalfof query value must equal one identifier exactly. Otherwise the user
                    // is sent to AuthenticateIdPorten.aspx carrying the original query. With zero
                    // entries, onBehalfOf stays null and no extension is added.
                    if (idPortenConfig.OnBehalfOf.Count() == 1)
                    {
                        onBehalfOf = idPortenConfig.OnBehalfOf[0].Identifier;
                    }
                    if (idPortenConfig.OnBehalfOf.Count() > 1)
                    {
                        if (qs["onbehalfof"] != null)
                        {
                            onBehalfOf = idPortenConfig.OnBehalfOf.FirstOrDefault(v => v.Identifier == qs["onbehalfof"])?.Identifier;
                        }
                        if (onBehalfOf == null)
                        {
                            var uri = IdentityPortalHelper.GetUri(domain);
                            var parasedQs = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());
                            var newUri = new UriBuilder(uri + @"AuthenticateIdPorten.aspx");
                            newUri.Query = parasedQs.ToString();
                            // Returns true although no SAML request was built: login is not
                            // finished, but the browser has been redirected.
                            Redirect(context, newUri.ToString(), false);
                            return true;
                        }
                    }
                }

                // When a discovery location is configured, the IdP entity comes from the profile's
                // DiscoveryShortcut or else from the query's entityID. If neither yields one, the
                // browser goes to the discovery service with this SP's entity ID and the current
                // request URL as the return address, its scheme possibly rewritten by
                // URISchemeHelper from the request headers.
                if (IsFederationActivated(spMetadataConfig))
                {
                    entityId = FindEntityId(qs["entityID"], spMetadataConfig);
                    if (UseDiscoveryService(entityId))
                    {
                        var schema = new URISchemeHelper(configuration);
                        var redirect = new QueryString
                     {
                            {"entityID", spMetadataConfig.EntityId},
                            {
                                "return",
                                schema.ReplaceSchemeIfNeccesary(context.Request.Url, context.Request.Headers)
                            },
                        };
                        Redirect(context, spMetadataConfig.DiscoveryLocation + redirect, false);
                        return true;
                    }
                }

                // entityId stays null when federation is off. The binding chosen next comes from
                // whatever IdP metadata SamlWebBrowserSso resolves.
                var idpMetadata = new SamlWebBrowserSso(metaDomain, federationProfile, _context, entityId, null, _idPMetadata);
                var samlAuthnBinding = SamlBindingHelper.GetBindingToUse(SamlBindingHelper.HttpBindingType.Authn, idpMetadata);
                if (samlAuthnBinding == SamlBindingHelper.HttpSamlBinding.Post)
                {
                    // IsForced passes true, false or null, taken from the idpForce query
                    // parameter.
                    var samlRequest = idpMetadata.CreateSamlPostAuthnRequest(IsForced(context));

                    // The request object must exist before CreateRelayState, because the
                    // ID-matching mode keys its cache entry on samlRequest.Id. Extensions and
                    // relay state are both set before the request is turned into a document or
                    // URL.
                    HandleExtensions(domain, onBehalfOf, samlRequest);

                    string relayState =
                        CreateRelayState(domain, qs, samlRequest.Id, actor);

                    // POST binding: the generated document is written as the entire response by
                    // Post, which ends the request.
                    var doc = samlRequest.CreateSamlAuthnDoc(true, idpMetadata.HttpPostAddress, relayState);
                    Post(context, doc);
                }
                else if (samlAuthnBinding == SamlBindingHelper.HttpSamlBinding.Redirect)
                {
                    var samlRequest = idpMetadata.CreateSamlRedirectAuthnRequest(IsForced(context));

                    HandleExtensions(domain, onBehalfOf, samlRequest);

                    string relayState =
                        CreateRelayState(domain, qs, samlRequest.Id, actor);

                    // Redirect binding: the request and relay state are built into a URL using the
                    // SP configuration and the context's certificate store, or a new CertStore
                    // when the context has none.
                    var url = samlRequest.CreateSamlUrl(idpMetadata.HttpRedirectAddress, spMetadataConfig,
                        _context.Store ?? new CertStore(),
                        relayState);
                    Redirect(context, url, false);
                }
                else
                {
                    securityLog.AddInformation("RequestUrl", context.Request.Url?.OriginalString);
                    securityLog.AddInformation("Referrer", context.Request.UrlReferrer?.OriginalString);
                    securityLog.ReportError("No SingleSignOnService binding specified by IdP");
                    // A missing SSO binding is treated as a configuration error and thrown, not
                    // reported through the false return.
                    throw new Exception("No SingleSignOnService binding specified by IdP");
                }
            }
            else if (context.Request.HttpMethod == "POST")
            {
                securityLog.ReportDebug("Login: Final SAML Response");

                try
                {
                    // Every exception inside this try is caught below and ends in false, so a
                    // failed login never throws to the caller.
                    securityLog.ReportDebug("Final SAML Response");
                    if (string.IsNullOrEmpty(context.Request.Form["SAMLResponse"]))
                    {
                        securityLog.AddInformation("RequestUrl", context.Request.Url?.OriginalString);
                        securityLog.AddInformation("Referrer", context.Request.UrlReferrer?.OriginalString);
                        securityLog.ReportError("No SAMLResponse on SAML response");
                        return false;
                    }
                    var samlResponseString = context.Request.Form["SAMLResponse"];
                    SamlAuthnResponse samlAuthenticationResponse;
                    try
                    {
                        // This first pass parses the response with verification disabled, only to
                        // read InResponseTo, Type, Id and AuthnContextClassRef. The fully verified
                        // parse happens later in GetUserInfoFromSamlResponse. A parse failure
                        // writes the raw response to disk and rethrows, which the outer catch
                        // turns into false.
                        samlAuthenticationResponse = new SamlAuthnResponse(securityLog, new SamlIdpMetadata(SamlIdpMetadataConfig.Create(
                            metaDomain,
                            federationProfile), "", null, null), samlSpMetadata, samlResponseString, false, SamlResponseVerification.Disabled);
                    }
                    catch (Exception)
                    {
                        SamlDocHelper.LogSamlResponseToDisk(samlResponseString, metaDomain, _context, out _);
                        throw;
                    }
                    // Relay state is resolved before the verified parse. InResponseTo is passed
                    // because the ID-matching mode looks the state up by the request ID the
                    // response answers; in both cache modes the entry is taken with Pop.
                    var relayState = ResolveRelayState(metaDomain, context.Request.Form["RelayState"], samlAuthenticationResponse.InResponseTo);
                    // The resolved state is read as a query string, so an entityID stored at the
                    // GET leg selects the same IdP for verification.
                    var resolvedQs = new QueryStrings(relayState);
                    userInfo = GetUserInfoFromSamlResponse(configuration, metaDomain, samlResponseString, federationProfile,
                        FindEntityId(((QueryString)resolvedQs)["entityID"], spMetadataConfig),
                        context);

                    // Extra diagnostics apply when both the person and the domain appear in the
                    // log filter. The raw response is written to disk, and a system-domain warning
                    // records the response IDs, client address, log path and whether the write
                    // succeeded.
                    if (SpecialLogNeeded(userInfo, domain))
                    {
                        var logPath = SamlDocHelper.LogSamlResponseToDisk(samlResponseString, metaDomain, _context, out var samlSpResponseErrorMessage);
                        var specialLog = new SecurityLog("SAMLAuthentication", Configuration.ConfigurationManager.SystemDomainId);
                        specialLog.AddInformation("InResponseTo", samlAuthenticationResponse.InResponseTo);
                        specialLog.AddInformation("Type", samlAuthenticationResponse.Type);
                        specialLog.AddInformation("Id", samlAuthenticationResponse.Id);
                        specialLog.AddInformation("logPath", logPath ?? "");
                        specialLog.AddInformation("Domain", domain);
                        specialLog.AddInformation("RemoteEndPoint", context.Request.RemoteEndPoint.Address.ToString());
                        specialLog.AddInformation("Success", (samlSpResponseErrorMessage == null).ToString());
                        specialLog.AddInformation("ErrorMessage", samlSpResponseErrorMessage ?? "");
                        specialLog.ReportWarning("Try to write SAML Response to disc");
                    }

                    // The POST can arrive without an actor from cookie or query. The response's
                    // own Actor attribute then takes over. Without it, a detailed diagnostic
                    // record is logged and false is returned.
                    if (string.IsNullOrEmpty(actor))
                    {
                        string actorFromSamlResponse;
                        if (userInfo.TryGetValue("Actor", out actorFromSamlResponse))
                        {
                            actor = actorFromSamlResponse;
                        }
                        else
                        {
                            var birthdate = "N/A";
                            if (userInfo.TryGetValue("PersonId",out string personId))
                            {
                                // Only the first eight characters of PersonId are logged. A
                                // 12-character value keeps 8, a 6-character or empty value is
                                // logged as is, and a missing key leaves N/A.
                                birthdate = !string.IsNullOrEmpty(personId) && personId.Length >= 8 ? personId.Substring(0, 8) : personId;
                            }

                            var xforwardedprotoValue = context.Request.Headers["X-Forwarded-Proto"];
                            if (string.IsNullOrEmpty(xforwardedprotoValue))
                            {
                                xforwardedprotoValue = "No X-Forwarded-Proto header";
                            }

                            var DoesSupportSameSiteNone =
                                BrowserSettingValidator.DoesSupportSameSiteNone(context.Request.UserAgent);
                            var Saml2 = false;
                            var SamlRelayStateMemoryCache = false;
                            var SamlEnableIdAndRelayStateMatching = false;
                            var SamlDisableDateConditions = false;
                            var SamlExludeKeyInfoInTickets = false;
                            // These flags are only gathered for the diagnostic record below; none
                            // of them changes the outcome of this branch.
                            if (_featureControl.HasFeature(metaDomain, "Configuration_SAML2"))
                            {
                                Saml2 = true;
                            }
                            if (_featureControl.HasFeature(metaDomain, "SAML_RelayStateMemoryCache"))
                            {
                                SamlRelayStateMemoryCache = true;
                            }
                            if (_featureControl.HasFeature(metaDomain, "SAML_EnableIdAndRelayStateMatching"))
                            {
                                SamlEnableIdAndRelayStateMatching = true;
                            }
                            if (_featureControl.HasFeature(metaDomain, "SAML_DisableDateConditions"))
                            {
                                SamlDisableDateConditions = true;
                            }
                            if (_featureControl.HasFeature(metaDomain, "SAML_ExludeKeyInfoInTickets"))
                            {
                                SamlExludeKeyInfoInTickets = true;
                            }
                            securityLog.AddInformation("Feature: Configuration_SAML2", Saml2.ToString());
                            securityLog.AddInformation("Feature: SAML_RelayStateMemoryCache", SamlRelayStateMemoryCache.ToString());
                            securityLog.AddInformation("Feature: SAML_EnableIdAndRelayStateMatching", SamlEnableIdAndRelayStateMatching.ToString());
                            securityLog.AddInformation("Feature: SAML_DisableDateConditions", SamlDisableDateConditions.ToString());
                            securityLog.AddInformation("Feature: SAML_ExludeKeyInfoInTickets", SamlExludeKeyInfoInTickets.ToString());
                            securityLog.AddInformation("DoesSupportSameSiteNone", DoesSupportSameSiteNone.ToString());
                            securityLog.AddInformation("XForwardedProtoValue", xforwardedprotoValue);
                            securityLog.AddInformation("BirthDateFromSAMLResponse", birthdate);
                            securityLog.AddInformation("RequestMethod", context.Request.HttpMethod);
                            securityLog.AddInformation("RequestUrl", context.Request.Url?.OriginalString);
                            securityLog.AddInformation("Referrer", context.Request.UrlReferrer?.OriginalString);
                            // Cookies are logged by name and value length only, never by value.
                            if (context.Request.Cookies.Count > 0)
                            {
                                var requestCookies = context.Request.Cookies;
                                foreach (var cookieKey in requestCookies.AllKeys)
                                {
                                    var cookie = requestCookies[cookieKey];
                                    securityLog.AddInformation("Cookie: " + cookie.Name, "Length=" + (cookie.Value?.Length ?? 0));
                                }
                            }
                            
                            securityLog.ReportError("Cannot continue SAML logon because Actor not found in SAML response or as cookie or in querystring.");
                            return false;
                        }
                    }
                    // The indexer overwrites any Actor the response supplied. The Add calls below
                    // throw ArgumentException if the response attributes already used
                    // MethodTypeID, Domain or RelayState, and the general catch then turns that
                    // into false.
                    userInfo["Actor"] = actor;
                    // LoA comes from mapping the response's AuthnContextClassRef through the
                    // profile's configured method list.
                    var loa = GetLoa(configuration, domain, actor, federationProfile, samlAuthenticationResponse);

                    userInfo.Add("MethodTypeID", loa);
                    userInfo.Add("Domain", domain);
                    userInfo.Add("RelayState", relayState);
                }
                catch (CommonException e)
                {
                    // A CommonException with a correlation id was already reported where it was
                    // thrown (the relay-state helpers log first and pass the id), so only
                    // exceptions without one are logged here, along with their Data entries.
                    if (string.IsNullOrEmpty(e.CorrelationId))
                    {
                        foreach (DictionaryEntry entry in e.Data)
                        {
                            string key = entry.Key?.ToString() ?? "(null)";
                            string value = entry.Value?.ToString() ?? "(null)";
                            securityLog.AddInformation("ExceptionData_" + key, value);
                        }
                        securityLog.ReportError(e.Message, e);
                    }
                    return false;
                }
                catch (Exception e)
                {
                    // Any other exception is logged with each Data entry, showing null keys or
                    // values as (null), and the login is refused with false.
                    foreach (DictionaryEntry entry in e.Data)
                    {
                        string key = entry.Key?.ToString() ?? "(null)";
                        string value = entry.Value?.ToString() ?? "(null)";
                        securityLog.AddInformation("ExceptionData_" + key, value);
                    }
                    securityLog.ReportError(e.Message, e);
                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// Both conditions must hold. userInfo must contain PersonId, which
        /// GetUserInfoFromSamlResponse always adds; a null value is compared as an empty string.
        /// </summary>
        private bool SpecialLogNeeded(IReadOnlyDictionary<string, string> userInfo, string domain)
        {
            var isIncludedByPersonInList = IsPersonIncluded(LogFilter.PersonList, userInfo["PersonId"] ?? "");
            var isIncludedByDomain = IsDomainIncluded(LogFilter.DomainList, domain);
            return isIncludedByPersonInList && isIncludedByDomain;
        }

        /// <summary>
        /// Both sides are normalized by CreatePrivatePersonId, so different spellings of one number
        /// match. For example, list entry 850101-1234 and response value 198501011234 both
        /// normalize to 19850101-1234, because the two-digit year 85 is placed in the past as 1985.
        /// </summary>
        private static bool IsPersonIncluded(IEnumerable<PersonList> personList, string personId)
        {
            PrivatePersonId personIdObj = CreatePrivatePersonId(personId);
            return personList.Any(p => CreatePrivatePersonId(p.Id).Normalized == personIdObj.Normalized);
        }

        /// <summary>
        /// An entry equal to the system domain id matches every domain; otherwise the exact domain
        /// string must be listed. An empty list matches nothing.
        /// </summary>
        private static bool IsDomainIncluded(IEnumerable<DomainList> domainList, string domain)
        {
            return domainList.Any(d => d.Id == domain || d.Id == Configuration.ConfigurationManager.SystemDomainId);
        }

        /// <summary>
        /// Finds the profile's authentication method whose Key equals the MetaKeyValue of the
        /// response's AuthnContextClassRef and returns its Loa. An unknown context class, or a
        /// method without Loa, yields "0".
        /// </summary>
        private string GetLoa(IConfigurationReader2 configuration, string domain, string actor, string federationProfileStr, SamlAuthnResponse samlResponse)
        {
            var profile = SamlConfigurationHelper.GetFederationProfile(domain, federationProfileStr);
            var method = profile.SamlIdpMetadataConfig.SamlAuthenticationMethodList.FirstOrDefault(am => am.Key == samlResponse.AuthnContextClassRef.MetaKeyValue);
            return method?.Loa ?? "0";
        }

        /// <summary>
        /// Adds an OnBehalfOf extension when one was chosen. With the Configuration_SAML_SuomiFi
        /// flag it also adds a language element taken from the current UI culture and limited to
        /// fi, sv or en; for example, a German UI culture (de) sends fi.
        /// </summary>
        private void HandleExtensions(string metaDomain, string onBehalfOf, SamlAuthnRequest req)
        {
            if (onBehalfOf != null)
            {
                AddOnBehalfOfExtension(onBehalfOf, req);
            }

            if (_featureControl.HasFeature(metaDomain, "Configuration_SAML_SuomiFi"))
            {
                var lang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
                if (lang != "fi" && lang != "sv" && lang != "en")
                {
                    lang = "fi";
                }

                AddLanguageExtension(lang, req);
            }
        }

        /// <summary>
        /// Reverses CreateRelayState and must run in the same mode. The flags are checked in the
        /// same order, so with both flags on, request-ID matching wins on both legs. Returns the
        /// caller's query as QueryString.Encode wrote it, or throws when cached state is missing.
        /// </summary>
        private string ResolveRelayState(string metaDomain, string relayState, string requestId)
        {
            // ID matching ignores the relay state echoed by the IdP. It looks up the entry stored
            // under the ID this response answers, so a missing or empty entry throws a
            // CommonException carrying the logged correlation id.
            if (_featureControl.HasFeature(metaDomain, "SAML_EnableIdAndRelayStateMatching"))
            {
                var log = new SecurityLog("SAMLAuthentication", metaDomain);
                var cache = _cache ?? new CacheWrap(metaDomain);
                string key = "==SAMLState," + requestId;
                string url = (string)cache.Pop(key);

                log.AddInformation("CacheType", (cache as CacheWrap)?.Type.ToString() ?? "ICache2");
                log.AddInformation("Key", key);

                if (string.IsNullOrEmpty(url))
                {
                    var correlationId = log.ReportError("SAMLState not found in cache or empty");
                    throw new CommonException("SAMLState not found or empty", correlationId);
                }

                log.AddInformation("SAMLState", url);
                log.ReportDebug("SAMLState resolved");

                return url;
            }

            if (_featureControl.HasFeature(metaDomain, "SAML_RelayStateMemoryCache"))
            {
                var log = new SecurityLog("SAMLAuthentication", metaDomain);
                if (string.IsNullOrEmpty(relayState))
                {
                    throw new ArgumentException("Empty relayState");
                }

                // The token must be SAMLState_ followed by text with no further underscore.
                // SAMLState_abc passes; SAMLState_a_b or Other_abc throw ArgumentException, which
                // the login POST path turns into false.
                var tokens = relayState.Split('_');
                if (tokens.Length != 2 || tokens[0] != "SAMLState")
                {
                    throw new ArgumentException("Invalid token format", nameof(relayState));
                }

                var cache = new CacheWrap(metaDomain);
                // The cached value is Base64 text of raw-deflated UTF-8, as written by
                // CreateRelayState. The steps below undo each layer in reverse order.
                var savedState = cache.Pop(relayState) as string;
                if (string.IsNullOrEmpty(savedState))
                {
                    log.AddInformation("CacheType", cache.Type.ToString());
                    log.AddInformation("Token", relayState);
                    log.AddInformation("SavedState", savedState);
                    var correlationId = log.ReportError("RelayState not found in cache or empty");
                    throw new CommonException("RelayState not found or empty", correlationId);
                }

                string relayStateUrl;
                using (var memoryStream = new MemoryStream())
                {
                    using (var inputStream = new MemoryStream(Convert.FromBase64String(savedState)))
                    using (var compressionStream = new DeflateStream(inputStream, CompressionMode.Decompress))
                    {
                        compressionStream.CopyTo(memoryStream);
                    }
                    relayStateUrl = Encoding.UTF8.GetString(memoryStream.ToArray());
                }

                log.AddInformation("Url", relayStateUrl);
                log.ReportDebug($"Resolved relay state token {relayState}");

                return relayStateUrl;
            }

            // Without either flag, the relay state carries the query itself and only needs URL
            // decoding.
            return HttpUtility.UrlDecode(relayState);
        }

        /// <summary>
        /// Turns the caller's query into the RelayState value sent to the IdP. idpForce is removed
        /// in every mode. Cached entries live one hour, so a response arriving later cannot be
        /// resolved.
        /// </summary>
        private string CreateRelayState(string metaDomain, QueryString queryString, string samlDocId, string actor)
        {
            queryString.Remove("idpForce");
            // ID matching stores the full encoded query under ==SAMLState,<request Id>. The
            // RelayState sent out carries only Actor and domain, never the stored query.
            if (_featureControl.HasFeature(metaDomain, "SAML_EnableIdAndRelayStateMatching"))
            {
                var cache = _cache ?? new CacheWrap(metaDomain);
                string key = "==SAMLState," + samlDocId;
                string url = queryString.Encode();
                var actorDomain = new QueryString(new NameValueCollection
                    {
                        { "Actor", actor },
                        { "domain", metaDomain }
                    });

                var log = new SecurityLog("SAMLAuthentication", metaDomain);
                log.AddInformation("RelayState", url);
                log.AddInformation("Key", key);
                log.AddInformation("ActorDomainQueryString", actorDomain.Encode());
                log.ReportDebug($"Caching SAMLState token {key}");

                // A false result from cache.Add is logged and thrown as a CommonException with the
                // correlation id, which aborts the login or logout start.
                if (cache.Add(key, url, TimeSpan.FromHours(1)))
                {
                    return actorDomain.Encode();
                }

                log.AddInformation("Key", key);
                log.AddInformation("Url", url);
                var correlationId = log.ReportError("Could not store SAMLState");
                throw new CommonException("Could not store SAMLState", correlationId);
            }

            if (_featureControl.HasFeature(metaDomain, "SAML_RelayStateMemoryCache"))
            {
                // The relayState parameter can be max 80 bytes per SAML 2.0 specification
                var samlState = _crypto.GenerateKey(30);
                // The fixed SAMLState_ prefix is what ResolveRelayState checks before looking the
                // token up.
                var relayState = $"SAMLState_{samlState}";
                var url = queryString.Encode();

                var log = new SecurityLog("SAMLAuthentication", metaDomain);
                log.AddInformation("Url", url);
                log.ReportDebug($"Caching relay state token {relayState}");

                string base64EncodedOutputString;
                // leaveOpen=true keeps memoryStream usable after the DeflateStream is disposed.
                // Disposing the DeflateStream writes its final block, so ToArray runs only after
                // the inner using has ended.
                using (var memoryStream = new MemoryStream())
                {
                    using (var outputStream = new DeflateStream(memoryStream, CompressionMode.Compress, true))
                    {
                        var uncompressedBytes = Encoding.UTF8.GetBytes(url);
                        outputStream.Write(uncompressedBytes, 0, uncompressedBytes.Length);
                    }

                    base64EncodedOutputString = Convert.ToBase64String(memoryStream.ToArray());
                }

                var cache = new CacheWrap(metaDomain);
                if (!cache.Add(relayState, base64EncodedOutputString, TimeSpan.FromHours(1)))
                {
                    log.AddInformation("Key", relayState);
                    log.AddInformation("Url", url);
                    var correlationId = log.ReportError("Could not store RelayState");
                    throw new CommonException("Could not store RelayState", correlationId);
                }

                return relayState;
            }

            // Default mode: the encoded query itself travels as relay state, and ResolveRelayState
            // URL-decodes it.
            return queryString.Encode();
        }

        /// <summary>
        /// IWebLogout.Execute(...)
        /// </summary>
        public void IWebLogout_Execute(HttpContext context, string domain, string actor, string federationProfile, Dictionary<string, string> userInfo)
        {
            // Wraps the classic HttpContext and delegates to the IHttpContext overload.
            IWebLogout_Execute(new HttpContextWrap(context), domain, actor, federationProfile, userInfo);
        }

        /// <summary>
        /// IWebLogout.Execute(...)
        /// </summary>
        public void IWebLogout_Execute(IHttpContext context, string domain, string actor, string federationProfile, Dictionary<string, string> userInfo)
        {
            // The scheme helper reads configuration for the meta-domain cookie, while everything
            // else uses the domain argument. GET dispatches on idpendlogout, then SAMLRequest,
            // then SAMLResponse, otherwise it starts a new SP-initiated logout. POST dispatches on
            // SAMLResponse, then SAMLRequest, and does nothing when neither field is present.
            var schema = new URISchemeHelper(Configuration.ConfigurationManager.GetReader(MetaDomainCookieHelper.MetaDomainCookie));
            var headers = context.Request.Headers;
            var requestUrl = context.Request.Url;

            var metaDomain = domain;
            var securityLog = _log ?? new SecurityLog("SAMLAuthentication", metaDomain);
            var cache = _cache ?? new CacheWrap(metaDomain);

            federationProfile = string.IsNullOrEmpty(federationProfile) ? actor : federationProfile;
            // Built only when no metadata was injected or stored by an earlier call, then kept in
            // the field.
            _idPMetadata = _idPMetadata ?? new SamlIdpMetadata(SamlIdpMetadataConfig.Create(metaDomain, federationProfile), "", null, null);
            var spMetadata = new SamlSpMetadata(_log, SamlSpMetadataConfig.Create(metaDomain, federationProfile, null), _context.Store, metaDomain);
            if (context.Request.HttpMethod == "GET")
            {
                var qs = new QueryString(context.Request.QueryString);
                securityLog.ReportDebug($"logout:", $" qs = {qs}");

                // Final IDP logout
                if (!string.IsNullOrWhiteSpace(qs["idpendlogout"]))
                {
                    // Second pass of a provider-initiated logout. The request parked by the
                    // SAMLRequest branch is popped using LogoffInfoKey and answered with a
                    // LogoutResponse posted to the IdP. A missing entry, for example after its
                    // five-minute lifetime, throws SecurityException.
                    securityLog.ReportDebug("Logout: Logout done, send OK to SAML IDP");

                    // retrieve SAML data from cache
                    string samlRequestB64 = null;
                    (cache.Pop(qs["LogoffInfoKey"]) as Dictionary<string, string>)?
                        .TryGetValue("SAMLRequest", out samlRequestB64);
                    if (samlRequestB64 == null)
                    {
                        throw new SecurityException(
                            $"Unable the retreive SAMLRequest B64 string during idpendlogout from cache. Url: {context.Request.Url}");
                    }

                    // The cached Base64 request is parsed again so GetSamlPostLogoutResponse can
                    // build the matching response. ExcludeKeyInfo passes the
                    // SAML_ExludeKeyInfoInTickets flag into parsing.
                    var logoutRequest = new SamlLogoutRequest(null, _idPMetadata, samlRequestB64, ExcludeKeyInfo(metaDomain));
                    var idpMetadata = new SamlWebBrowserSso(domain, federationProfile, _context);
                    var samlPostLogoutResponse = idpMetadata.GetSamlPostLogoutResponse(logoutRequest)
                        .CreateSamlAuthnDoc(false, idpMetadata.HttpPostResponseLogoutAddress, null);

                    securityLog.ReportDebug($"Post LogoutResponse to {idpMetadata.HttpRedirectResponseLogoutAddress}", samlPostLogoutResponse);
                    Post(context, samlPostLogoutResponse);
                    return;
                }

                // Logout started from IDP
                if (qs["SAMLRequest"] != null)
                {
                    // First pass of a provider-initiated redirect logout. The query signature is
                    // checked before the request is parsed, and a false result throws
                    // SecurityException.
                    securityLog.ReportDebug("Logout: Logout Request from SAML IDP", $"OriginalString = {context.Request.Url.OriginalString}");

                    // Verify signature if query
                    if (!VerifyQueryParameters(context, securityLog))
                    {
                        throw new SecurityException(
                            $"Signature for query paramters not correct {context.Request.QueryString}");
                    }

                    var samlRequestB64 = qs["SAMLRequest"];
                    try
                    {
                        // The object is built only to validate the request. A failure is logged
                        // with the raw text and rethrown.
                        new SamlLogoutRequest(null, _idPMetadata, samlRequestB64, ExcludeKeyInfo(metaDomain));
                    }
                    catch (Exception ex)
                    {
                        securityLog.ReportInformation($"Unable to interpret SAMLRequest: {samlRequestB64}", ex);
                        throw;
                    }
                    // save info needed for logoff
                    var cacheKey = _crypto.GenerateKey();
                    userInfo.TryGetValue("IDP", out var IDP);
                    userInfo.TryGetValue("IDP.TokenKey", out var IDPTokenKey);

                    var requestInfo = new Dictionary<string, string>
                    {
                        { "SAMLRequest", samlRequestB64 }, { "IDP", IDP }, { "IDP.TokenKey", IDPTokenKey }
                    };

                    cache.Set(cacheKey, requestInfo, TimeSpan.FromMinutes(5));

                    // idptarget is this same request URL with SAMLRequest, Signature and SigAlg
                    // removed and idpmethod, idpendlogout and LogoffInfoKey added. When the
                    // browser comes back to it, the idpendlogout branch above answers the IdP.
                    var endLogoutParameters = new Dictionary<string, string>
                    {
                        {"idpmethod", "saml"},
                        {"idpendlogout", "true"}, //indicates final logout response to IDP
                        {"LogoffInfoKey", cacheKey}
                    };

                    var query = new QueryStrings
                    {
                        {
                            "idptarget",
                            schema.ReplaceSchemeIfNeccesaryV2(requestUrl
                                .RemoveAndAddParameterToUrl(new[] {"SAMLRequest", "Signature", "SigAlg"}, endLogoutParameters), headers)
                        },
                        {"idplogoutstatus", "success"},
                        {"domain", domain}
                    };

                    // The browser first goes to Logout.aspx on the same path, carrying idptarget,
                    // a success status and the domain, with the same three SAML parameters
                    // removed.
                    var logoutUrl = schema.ReplaceSchemeIfNeccesaryV2(requestUrl
                        .RemoveAndAddParameterToUrlAndAlterPage("Logout.aspx", new[] {"SAMLRequest", "Signature", "SigAlg"},
                            query), headers);

                    Redirect(context, logoutUrl);
                }
                else if (qs["SAMLResponse"] != null)
                {
                    // Response to a logout this SP started, using the redirect binding.
                    securityLog.ReportDebug("Logout: Logout Response from SAML IDP (GET)");

                    string idpTarget = null;
                    try
                    {
                        var samlResponseString = qs["SAMLResponse"];
                        // The response is parsed for its InResponseTo, which the ID-matching
                        // relay-state mode needs as its cache key. Without RelayState, idptarget
                        // stays null.
                        var samlLogoutResponse = new SamlLogoutResponse(null, _idPMetadata, samlResponseString, false);

                        // Copy idptarget from RelayState to final logout.aspx URL so redirect to OIP
                        // can happen by calling logout.aspx
                        if (qs["RelayState"] != null)
                        {
                            var relayStateQuery = new QueryStrings(ResolveRelayState(metaDomain, qs["RelayState"],
                                samlLogoutResponse.InResponseTo));
                            idpTarget = ((QueryString)relayStateQuery)["idptarget"];
                        }
                    }
                    catch (Exception ex)
                    {
                        securityLog.ReportInformation("Logout: Unable to interpret SAMLResponse", ex);
                        throw;
                    }

                    // return to final logout.aspx that finishes logout by calling UpdateLogoutInfo
                    // and clears session, cache, and cookies
                    string redirectTarget = "logout.aspx?idplogoutstatus=success";
                    // idptarget is escaped because it is a URL nested inside the query; for
                    // example, a/b?x=1 becomes a%2Fb%3Fx%3D1.
                    if (!string.IsNullOrEmpty(idpTarget))
                    {
                        redirectTarget += "&idptarget=" + Uri.EscapeDataString(idpTarget);
                    }

                    var learnMoreReturnUrl =
                        schema.ReplaceSchemeIfNeccesaryV2(requestUrl.MakeAbsoluteUriAsUri(redirectTarget), headers);

                    Redirect(context, learnMoreReturnUrl);
                }
                else
                {
                    // No SAML parameter: start an SP-initiated logout when the SP metadata enables
                    // single logout, otherwise go straight to the local logout page with status
                    // disabled.
                    if (spMetadata.UseSingleLogout)
                    {
                        string entityId = null;
                        federationProfile = string.IsNullOrEmpty(federationProfile) ? actor : federationProfile;
                        var spMetadataConfig = SamlSpMetadataConfig.Create(metaDomain, federationProfile, null);

                        // The entity is chosen as at login, but there is no discovery redirect
                        // here; without one, entityId stays null.
                        if (IsFederationActivated(spMetadataConfig))
                        {
                            entityId = FindEntityId(new QueryString(context.Request.QueryString)["entityID"], spMetadataConfig);
                        }

                        securityLog.ReportDebug("Logout: We are starting a new logout process");

                        var idpMetadata = new SamlWebBrowserSso(domain, federationProfile, _context, entityId);
                        var samlLogoutBinding = SamlBindingHelper.GetBindingToUse(SamlBindingHelper.HttpBindingType.Logout, idpMetadata);

                        // Relay state is created as at login, so the later SAMLResponse branch can
                        // resolve it with the response's InResponseTo.
                        if (samlLogoutBinding == SamlBindingHelper.HttpSamlBinding.Post)
                        {
                            var logoutRequest = idpMetadata.CreateSamlPostLogoutRequest(userInfo);
                            var relayState =
                                CreateRelayState(metaDomain, qs, logoutRequest.Id, actor);
                            var doc = logoutRequest.CreateSamlLogoutDoc(
                                idpMetadata.HttpPostRequestLogoutAddress,
                                relayState);

                            Post(context, doc);
                        }
                        else if (samlLogoutBinding == SamlBindingHelper.HttpSamlBinding.Redirect)
                        {
                            var logoutRequest = idpMetadata.CreateSamlRedirectLogoutRequest(userInfo);
                            var relayState =
                                CreateRelayState(metaDomain, qs, logoutRequest.Id, actor);
                            var redirectUrl = logoutRequest.CreateSamlUrl(
                                idpMetadata.HttpRedirectRequestLogoutAddress,
                                spMetadataConfig,
                                _context.Store ?? new CertStore(),
                                relayState);

                            Redirect(context, redirectUrl, false);
                        }
                        else
                        {
                            securityLog.AddInformation("RequestUrl", context.Request.Url?.OriginalString);
                            securityLog.AddInformation("Referrer", context.Request.UrlReferrer?.OriginalString);
                            // A missing logout binding is only a notice, unlike at login. The user
                            // still reaches the local logout page, marked disabled.
                            securityLog.ReportNotice("No SingleLogoutService binding specified by IdP");
                            var finalUrl = GetRedirectUrlWithoutDoingSamlResponse(qs, schema, requestUrl, headers);
                            Redirect(context, finalUrl);
                        }
                    }
                    else
                    {
                        var finalUrl = GetRedirectUrlWithoutDoingSamlResponse(qs, schema, requestUrl, headers);
                        Redirect(context, finalUrl);
                    }
                }
            }
            else if (context.Request.HttpMethod == "POST")
            {
                securityLog.ReportDebug("logout: form = " + context.Request.Form);
                // Final IDP logout

                if (context.Request.Form["SAMLResponse"] != null)
                {
                    // This logger uses an empty domain and is separate from securityLog.
                    var metaLogger = new SecurityLog("SAMLAuthentication", "");

                    metaLogger.ReportDebug("Logout: Logout Response from SAML IDP (POST)");

                    var samlResponseString = context.Request.Form["SAMLResponse"];

                    string idpTarget = null;
                    try
                    {
                        // Same handling as the GET response branch, but the response and relay
                        // state come from the posted form.
                        var samlLogoutResponse = new SamlLogoutResponse(null, _idPMetadata, samlResponseString, false);
                        // Copy idptarget from RelayState to final logout.aspx URL so redirect to OIP
                        // can happen by calling logout.aspx
                        if (context.Request.Form["RelayState"] != null)
                        {
                            var relayStateQuery = new QueryStrings(ResolveRelayState(metaDomain, context.Request.Form["RelayState"],
                                samlLogoutResponse.InResponseTo));

                            idpTarget = ((QueryString)relayStateQuery)["idptarget"];
                        }
                    }
                    catch (Exception ex)
                    {
                        securityLog.ReportInformation("Logout: Unable to interpret SAMLResponse", ex);
                        throw;
                    }

                    // return to final logout.aspx that finishes logout by calling UpdateLogoutInfo
                    // and clears session, cache, and cookies
                    string redirectTarget = "logout.aspx?idplogoutstatus=success";
                    if (!string.IsNullOrEmpty(idpTarget))
                    {
                        redirectTarget += "&idptarget=" + Uri.EscapeDataString(idpTarget);
                    }

                    var learnMoreReturnUrl =
                        schema.ReplaceSchemeIfNeccesaryV2(requestUrl.MakeAbsoluteUriAsUri(redirectTarget), headers);

                    Redirect(context, learnMoreReturnUrl);
                }
                else if (context.Request.Form["SAMLRequest"] != null)
                {
                    // Provider-initiated logout by POST. The request is parked the same way as in
                    // the GET branch, but idptarget points at redirectLogout.aspx carrying
                    // idpmethod, idpendlogout and LogoffInfoKey.
                    securityLog.ReportDebug("Logout: Logout Request from SAML IDP");
                    var samlRequestB64 = context.Request.Form["SAMLRequest"];
                    try
                    {
                        new SamlLogoutRequest(null, _idPMetadata, samlRequestB64, ExcludeKeyInfo(metaDomain));
                    }
                    catch (Exception ex)
                    {
                        securityLog.ReportInformation($"Unable to interpret SAMLRequest: {samlRequestB64}", ex);
                        throw;
                    }

                    // save info needed for logoff
                    var cacheKey = _crypto.GenerateKey();
                    userInfo.TryGetValue("IDP", out var IDP);
                    userInfo.TryGetValue("IDP.TokenKey", out var IDPTokenKey);

                    var requestInfo = new Dictionary<string, string>
                    {
                        { "SAMLRequest", samlRequestB64 }, { "IDP", IDP }, { "IDP.TokenKey", IDPTokenKey }
                    };

                    cache.Set(cacheKey, requestInfo, TimeSpan.FromMinutes(5));

                    var query = new QueryStrings
                    {
                        { "idpmethod", "saml" },
                        { "idpendlogout", "true" }, //indicates final logout response to IDP
                        { "LogoffInfoKey", cacheKey },
                    };

                    var logoutQuery = new QueryStrings
                    {
                        {
                            "idptarget",
                            schema.ReplaceSchemeIfNeccesaryV2(
                                requestUrl.MakeAbsoluteUriAsUri("redirectLogout.aspx" + query),
                                headers)
                        },
                        {"idplogoutstatus", "success"},
                        { "domain", domain },
                    };

                    // Logout.aspx is made absolute against the request URL, with idptarget,
                    // success status and domain appended.
                    var logoutUrl = schema.ReplaceSchemeIfNeccesaryV2(
                        requestUrl.MakeAbsoluteUriAsUri("Logout.aspx" + logoutQuery),
                        headers);

                    Redirect(context, logoutUrl);
                }
            }
        }

        /// <summary>
        /// Builds the local logout URL used when no SAML exchange takes place:
        /// logout.aspx?idplogoutstatus=disabled plus any incoming idptarget, escaped, made absolute
        /// against the request URL and scheme-adjusted from the headers.
        /// </summary>
        private static string GetRedirectUrlWithoutDoingSamlResponse(QueryString qs, URISchemeHelper schema, Uri requestUrl, NameValueCollection requestHeaders)
        {
            string redirectTarget = "logout.aspx?idplogoutstatus=disabled";
            var idpTarget = qs["idptarget"];
            if (!string.IsNullOrEmpty(idpTarget))
            {
                redirectTarget += "&idptarget=" + Uri.EscapeDataString(idpTarget);
            }
            return schema.ReplaceSchemeIfNeccesaryV2(requestUrl.MakeAbsoluteUriAsUri(redirectTarget),
                    requestHeaders);
        }

        /// <summary>
        /// Checks the HTTP-Redirect binding signature of an incoming logout request. Throws
        /// CommonException when SAMLRequest, Signature or SigAlg is empty, NotSupportedException
        /// for any algorithm but RSA-SHA256, and rethrows a Base64 error in Signature.
        /// </summary>
        private bool VerifyQueryParameters(IHttpContext context, ISysLogBase securityLog)
        {
            var queryParamsNVC = context.Request.Url.GetQueryParamsAsNameValueCollection();
            var samlRequest = queryParamsNVC["SAMLRequest"];
            var signature = HttpUtility.UrlDecode(queryParamsNVC["Signature"]);
            var sigAlg = queryParamsNVC["SigAlg"];
            var relayState = queryParamsNVC["RelayState"];

            if (string.IsNullOrEmpty(samlRequest) ||
                string.IsNullOrEmpty(signature) ||
                string.IsNullOrEmpty(sigAlg))
            {
                securityLog.AddInformation("RequestUrl", context.Request.Url?.OriginalString);
                securityLog.AddInformation("Referrer", context.Request.UrlReferrer?.OriginalString);
                securityLog.ReportError(
                    "SAMLRequest in Redirect query string not complete. Paramter SAMLRequest present but not all of SAMLRequest, Signature, and SigAlg query paramters have a value set.");
                throw new CommonException(
                    "SAMLRequest in Redirect query string not complete. Paramter SAMLRequest present but not all of SAMLRequest, Signature, and SigAlg query paramters have a value set.");
            }
            // The raw sigAlg is URL-decoded only for this comparison; the undecoded value goes
            // into the signed string below.
            if (HttpUtility.UrlDecode(sigAlg) != "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256")
            {
                throw new NotSupportedException($"SigAlg not supported: {sigAlg}");
            }

            var encoding = Encoding.ASCII;
            // Rebuilds the signed string in binding order: SAMLRequest, RelayState when present,
            // then SigAlg, using the values as GetQueryParamsAsNameValueCollection returned them.
            // Without RelayState the string is SAMLRequest=<r>&SigAlg=<a>.
            var data = encoding.GetBytes("SAMLRequest=" + samlRequest + "&SigAlg=" + sigAlg);
            if (!string.IsNullOrEmpty(relayState))
            {
                data = encoding.GetBytes("SAMLRequest=" + samlRequest + "&RelayState=" + relayState + "&SigAlg=" + sigAlg);
            }

            byte[] signatureBytes;
            try
            {
                // Only Signature was URL-decoded, and it must then be valid Base64; otherwise the
                // FormatException is logged and rethrown.
                signatureBytes = Convert.FromBase64String(signature);
            }
            catch (Exception)
            {
                securityLog.ReportDebug("Cannot convert signature to signatureByteArray", "Signature = " + signature);
                throw;
            }

            // Valid when any signing certificate in the IdP metadata verifies the data with
            // SHA-256. With no certificates the result is false, and the caller throws
            // SecurityException.
            return _idPMetadata.SigningCert.Select(x => (RSACryptoServiceProvider)x.PublicKey.Key).Any(rsa =>
                rsa.VerifyData(data, SHA256.Create(), signatureBytes));
        }

        /// <summary>
        /// Reads the SAML_ExludeKeyInfoInTickets flag for the domain; the result is passed to
        /// SamlLogoutRequest when logout requests are parsed.
        /// </summary>
        private bool ExcludeKeyInfo(string domain) => _featureControl.HasFeature(domain, "SAML_ExludeKeyInfoInTickets");

        /// <summary>
        /// A discovery redirect is needed exactly when no entity ID was found, whether null or
        /// empty.
        /// </summary>
        private static bool UseDiscoveryService(string entityId)
        {
            return string.IsNullOrEmpty(entityId);
        }

        /// <summary>
        /// A non-blank DiscoveryShortcut always overrides the query's entityID. A blank shortcut
        /// leaves the query value, which may be null.
        /// </summary>
        private static string FindEntityId(string entityIdFromQuery, SamlSpMetadataConfig samlSpMetadataConfig)
        {
            return string.IsNullOrWhiteSpace(samlSpMetadataConfig.DiscoveryShortcut) ? entityIdFromQuery : samlSpMetadataConfig.DiscoveryShortcut;
        }

        /// <summary>
        /// Federation counts as active whenever DiscoveryLocation is not blank; that alone enables
        /// entity lookup and the discovery redirect.
        /// </summary>
        private static bool IsFederationActivated(SamlSpMetadataConfig samlSpMetadataConfig)
        {
            return !(string.IsNullOrWhiteSpace(samlSpMetadataConfig.DiscoveryLocation));
        }

        /// <summary>
        /// Returns null when idpForce is absent, true only for the exact lowercase text true, and
        /// false otherwise; for example, idpForce=True gives false.
        /// </summary>
        private static bool? IsForced(IHttpContext context)
        {
            var underlyingQs = new QueryString(context.Request.QueryString);

            if (underlyingQs.ContainsKey("idpForce"))
            {
                return underlyingQs.GetString("idpForce", "false") == "true";
            }

            return null;
        }

        /// <summary>
        /// Builds user info from the fully verified response. PersonId, Identity (empty when there
        /// is no NameId), the three NameId qualifier and format entries and SAMLSessionIndex are
        /// always added, possibly with null values. Optional profile attributes follow, then
        /// ExternalAuthenticationMethod when present. An optional attribute that repeats a key
        /// throws ArgumentException.
        /// </summary>
        private Dictionary<string, string> GetUserInfoFromSamlResponse(
            IConfigurationReader2 configuration,
            string metaDomain,
            string samlResponse,
            string federationProfileStr,
            string entityId,
            IHttpContext context)
        {
            if (string.IsNullOrWhiteSpace(federationProfileStr))
            {
                throw new Exception("FederationProfofile is missing in call to GetUserInfoFromSAMLResponse.");
            }

            var attributes = new Dictionary<string, string>();
            // A verification failure inside CreateSamlWebBrowserSso propagates to the catch in
            // Execute.
            var samlAssertion = CreateSamlWebBrowserSso(samlResponse, entityId, federationProfileStr, context).SamlAssertion;
            var attributeFriendlyName = SamlConfigurationHelper.GetFederationProfile(metaDomain, federationProfileStr).SamlUserResponseAttributes.PersonId;
            new SecurityLog("SAMLAuthentication", "").ReportDebug("GetUserInfoFromSAMLResponse. FederationProfile: " + federationProfileStr + ", FriendlyName: " + attributeFriendlyName);

            // PersonId is read from the attribute whose friendly name the profile configures.
            var personId = GetPersonId(configuration, metaDomain, samlAssertion, attributeFriendlyName, SamlConfigurationHelper.GetFederationProfile(metaDomain, federationProfileStr));
            attributes.Add("PersonId", personId);
            attributes.Add("Identity", samlAssertion.NameId?.Value??string.Empty);
            new SecurityLog("SAMLAuthentication", "").ReportDebug("Nameid (saved to Identity) is: " + samlAssertion.NameId?.Value);
            attributes.Add("NameIdFormat", samlAssertion.NameId?.Format);
            attributes.Add("NameIdNameQualifier", samlAssertion.NameId?.NameQualifier);
            attributes.Add("NameIdSPNameQualifier", samlAssertion.NameId?.SPNameQualifier);
            attributes.Add("SAMLSessionIndex", samlAssertion.SessionIndex);

            foreach (var attribute in SamlConfigurationHelper.GetAllOptionalAttributesForFederationProfile(configuration, metaDomain, samlAssertion, federationProfileStr))
            {
                attributes.Add(attribute.Key, attribute.Value);
            }

            if (samlAssertion.TryGetAuthenticationType(out var authenticationType))
            {
                attributes.Add("ExternalAuthenticationMethod", authenticationType);
            }

            return attributes;
        }

        /// <summary>
        /// Returns the raw attribute value unless the profile enables SamlEduMailToSsnMapping; in
        /// that case EduHelper maps it to another person id for the domain.
        /// </summary>
        private string GetPersonId(IConfigurationReader2 configuration, string metaDomain, SamlAssertion samlAssertion, string friendlyName, FederationProfile federationProfile)
        {
            string personRegistrationId = samlAssertion.GetUserInfo(friendlyName);

            if (!federationProfile.SamlEduMailToSsnMapping)
            {
                return personRegistrationId;
            }

            return EduHelper.GetMappedPersonId(configuration, personRegistrationId, metaDomain);
        }

        /// <summary>
        /// Loads the response with full verification. The meta domain comes from
        /// MetaDomainCookieHelper for this request, not from the domain argument of Execute.
        /// </summary>
        private SamlWebBrowserSso CreateSamlWebBrowserSso(string samlResponse, string entityId, string federationProfile, IHttpContext context)
        {
            var samlWebBrowserSso = new SamlWebBrowserSso(MetaDomainCookieHelper.GetMetaDomain(context), federationProfile, _context, entityId, null, null, null, _log);
            samlWebBrowserSso.LoadSamlAuthnResponse(samlResponse, SamlResponseVerification.Full);
            return samlWebBrowserSso;
        }

        /// <summary>
        /// Replaces the whole response with the SAML document, disables caching (no-cache,
        /// no-store, revalidation, expiry ten years back), and ends the request with
        /// CompleteRequest. Content-Length is taken from doc.Length, the character count.
        /// </summary>
        private static void Post(IHttpContext context, string doc)
        {
            context.Response.Clear();
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.Cache.SetNoStore();
            context.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
            context.Response.Cache.SetExpires(DateTime.UtcNow.AddYears(-10));
            context.Response.AddHeader("Pragma", "no-cache");
            context.Response.AddHeader("Content-Length", doc.Length.ToString());
            context.Response.Write(doc);
            context.Response.Flush();
            context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Sets the same cache headers as Post, then redirects. endResponse defaults to true; the
        /// login paths and the SP-initiated logout redirect pass false, so processing continues
        /// after the redirect is set.
        /// </summary>
        private static void Redirect(IHttpContext context, string url, bool endResponse = true)
        {
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
            context.Response.Cache.SetExpires(DateTime.UtcNow.AddYears(-10));
            context.Response.AddHeader("Pragma", "no-cache");

            context.Response.Redirect(url, endResponse);
        }

        /// <summary>
        /// Serializes an IDPortenExtensions object and attaches its first OnBehalfOf element to the
        /// request as an extension.
        /// </summary>
        private static void AddOnBehalfOfExtension(string onBehalfOf, SamlAuthnRequest req)
        {
            var doc = SerializeToDoc(new IDPortenExtensions { OnBehalfOf = onBehalfOf });
            var element = doc.GetElementsByTagName("OnBehalfOf")[0] as XmlElement;
            req.AddExtension(element);
        }

        /// <summary>
        /// Serializes a vetuma object with LG set to the language and attaches its first vetuma
        /// element as an extension.
        /// </summary>
        private static void AddLanguageExtension(string language, SamlAuthnRequest req)
        {
            var doc = SerializeToDoc(new vetuma { LG = language });
            var element = doc.GetElementsByTagName("vetuma")[0] as XmlElement;
            req.AddExtension(element);
        }

        /// <summary>
        /// Serializes with XmlSerializer into memory, then loads the bytes as UTF-8 text into an
        /// XmlDocument without preserved whitespace, so the caller can pick out elements.
        /// </summary>
        private static XmlDocument SerializeToDoc<T>(T value)
        {
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            using (var memoryStream = new MemoryStream())
            {
                xmlSerializer.Serialize(memoryStream, value);
                var document = new XmlDocument { PreserveWhitespace = false };

                // Force UTF8-encoding. Normal deserialization methodes (XmlDocument.Load etc.) will default to UTF16 if not declared in the document itself
                // and our signing logic doesn't take UTF16 into consideration, causing invalid signatures
                document.LoadXml(Encoding.UTF8.GetString(memoryStream.ToArray()));
                return document;
            }
        }

        /// <summary>
        /// Base of the identifier kinds used to compare log-filter entries. Id is trimmed, with
        /// null becoming empty; Normalized is upper case unless a subclass overrides it.
        /// </summary>
        private abstract class PrivatePersonId
        {
            public const string HsaId = "HsaId";
            public const string NetworkUserId = "NetworkUser";
            public const string Ssn = "Ssn";
            public const string VrkId = "VrkId";

            protected PrivatePersonId(string id)
            {
                Id = (id ?? String.Empty).Trim();
            }

            public virtual bool Empty
            {
                get { return String.IsNullOrEmpty(Id); }
            }

            public string Id { get; }

            public virtual string Normalized
            {
                get { return Id.ToUpper(); }
            }

            public abstract bool IsValid { get; }
            public abstract string Type { get; }
            public abstract string UserFriendlyType(bool inASentence = false);

            public override string ToString()
            {
                return Id;
            }
        }
        /// <summary>
        /// Matches 2–3 letters, 6–8 digits, an optional hyphen, 4 digits, a hyphen and an
        /// alphanumeric tail, ignoring case; for example, AB123456-1234-X1 matches.
        /// </summary>
        private class PrivateHsaId : PrivatePersonId
        {
            public PrivateHsaId(string id) : base(id)
            { }

            private Match Match
            {
                get { return Regex.Match(Id, @"^\s*([A-Z]{2,3})([0-9]{6,8}-{0,1}[0-9]{4})-([0-9A-Z]+)\s*$", RegexOptions.IgnoreCase); }
            }

            internal static bool IsHsaId(string id)
            {
                var instance = new PrivateHsaId(id);
                return instance.Match.Success;
            }

            public override bool IsValid
            {
                get { return Match.Success; }
            }

            public override string Type
            {
                get { return HsaId; }
            }

            public override string UserFriendlyType(bool inASentence = false)
            {
                return "HSA-id";
            }
        }
        /// <summary>
        /// Fallback for any value no other kind matches, including an empty one. It normalizes to
        /// lower case and is valid when non-empty.
        /// </summary>
        private class PrivateNetworkUserId : PrivatePersonId
        {
            public PrivateNetworkUserId(string id) : base(id)
            { }

            public override bool IsValid
            {
                get { return Id.Length > 0; }
            }

            public override string Normalized
            {
                get { return Id.ToLower(); }
            }

            public override string Type
            {
                get { return NetworkUserId; }
            }

            public override string UserFriendlyType(bool inASentence = false)
            {
                return inASentence ? "network user ID" : "Network user ID";
            }
        }
        /// <summary>
        /// Accepts three layouts. FinlandMatch wants 6 digits, a separator from -+ABCDEFUVWXY, TP
        /// plus a digit or 3 digits, then one alphanumeric. NorwayMatch wants 9 digits then TF or 2
        /// digits. SwedenMatch wants an optional 2-digit prefix, 6 digits, an optional + or -, TF
        /// plus a digit, T plus 2 digits or 3 digits, and a final digit.
        /// </summary>
        private class PrivateSsn : PrivatePersonId
        {
            public PrivateSsn(string id) : base(id)
            { }

            private Match FinlandMatch
            {
                get { return Regex.Match(Id, @"^\s*([0-9]{6})([-+ABCDEFUVWXY]{1})(TP[0-9]{1}|[0-9]{3})([0-9A-Z]{1})\s*$", RegexOptions.IgnoreCase); }
            }

            private Match NorwayMatch
            {
                get { return Regex.Match(Id, @"^\s*([0-9]{6})([0-9]{3})(TF|[0-9]{2})\s*$", RegexOptions.IgnoreCase); }
            }

            private Match SwedenMatch
            {
                get { return Regex.Match(Id, @"^\s*(|[0-9]{2})([0-9]{6})([-+]{0,1})(TF[0-9]|T[0-9]{2}|[0-9]{3})([0-9])\s*$", RegexOptions.IgnoreCase); }
            }

            internal static bool IsSsn(string id)
            {
                var instance = new PrivateSsn(id);
                return instance.FinlandMatch.Success || instance.NorwayMatch.Success || instance.SwedenMatch.Success;
            }

            public override bool IsValid
            {
                get { return FinlandMatch.Success || NorwayMatch.Success || SwedenMatch.Success; }
            }

            /// <summary>
            /// Only values matching SwedenMatch are rewritten. A missing century prefix is added
            /// from GetCentury, and a missing separator becomes a hyphen before the last four
            /// characters. 8501011234 and 198501011234 both give 19850101-1234, while 850101+1234
            /// keeps its plus and becomes 19850101+1234.
            /// </summary>
            public override string Normalized
            {
                get
                {
                    var value = base.Normalized;

                    var swedenMatch = SwedenMatch;
                    if (swedenMatch.Success)
                    {
                        if (swedenMatch.Groups[1].Value.Length == 0)
                        {
                            var century = GetCentury(int.Parse(swedenMatch.Groups[2].Value.Substring(0, 2)));
                            value = value.Insert(0, century.ToString());
                        }
                        if (swedenMatch.Groups[3].Value.Length == 0)
                        {
                            value = value.Insert(value.Length - 4, "-");
                        }
                    }
                    return value;
                }
            }

            public override string Type
            {
                get { return Ssn; }
            }

            public override string UserFriendlyType(bool inASentence = false)
            {
                return "SSN";
            }

            /// <summary>
            /// Chooses a century that makes the full year no later than the current year and within
            /// its last hundred years. With a current year of 2030: 95 gives 2095, which exceeds
            /// 2030 by 65, so century 19 and 1995; 40 gives 2040, after 2030, so century 19 and
            /// 1940; 20 stays 2020.
            /// </summary>
            private static int GetCentury(int birthYear)
            {
                var now = DateTime.UtcNow;
                var century = Convert.ToInt32(now.Year / 100);

                if (now.Year - (century * 100 + birthYear) > 50)
                {
                    century++;
                }
                else if ((century * 100 + birthYear) - now.Year > 50)
                {
                    century--;
                }
                else if (century * 100 + birthYear > now.Year)
                {
                    century--;
                }

                if (century * 100 + birthYear > now.Year)
                {
                    century--;
                }

                return century;
            }
        }

        /// <summary>
        /// Matches exactly 11 digits, ignoring surrounding whitespace.
        /// </summary>
        private class PrivateVrkId : PrivatePersonId
        {
            public PrivateVrkId(string id) : base(id)
            { }

            private Match Match
            {
                get { return Regex.Match(Id, @"^\s*([0-9]{11})\s*$", RegexOptions.IgnoreCase); }
            }

            internal static bool IsVrkId(string id)
            {

                var instance = new PrivateVrkId(id);
                return instance.Match.Success;
            }

            public override bool IsValid
            {
                get { return Match.Success; }
            }

            public override string Type
            {
                get { return VrkId; }
            }

            public override string UserFriendlyType(bool inASentence = false)
            {
                return "VRK-ID";
            }
        }
        /// <summary>
        /// Kinds are tried in a fixed order: SSN, then HSA, then VRK, and NetworkUser for anything
        /// else. A value matching several patterns therefore takes the first kind that fits.
        /// </summary>
        private static PrivatePersonId CreatePrivatePersonId(string id)
        {
            if (PrivateSsn.IsSsn(id)) return new PrivateSsn(id);
            if (PrivateHsaId.IsHsaId(id)) return new PrivateHsaId(id);
            if (PrivateVrkId.IsVrkId(id)) return new PrivateVrkId(id);
            return new PrivateNetworkUserId(id);
        }
    }
}
