/*
 * Authenticates requests that arrive through a trusted proxy by reading identity headers the proxy
 * sets and publishing them into the request context. Init hooks OnBeginRequest, which skips
 * service calls, reloads configuration on each request, and routes by server port. On the public
 * port the client certificate is checked against the matching trust's issuer and the result is
 * cached per session. On the private port the caller is trusted by IP alone. Both paths pick a
 * Trust by client IP, fill the UserContext items through addToContext, and then pass any idpaction
 * query value to HandleLogout, which raises Logout or redirects to a cached target that IsLocalUrl
 * accepts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.Security;
using System.IO;
using DiagnosticsResult = PRIVITIA.Welfare.Common.Diagnostics.DiagnosticsResult;

namespace PRIVITIA.Welfare.Common.Web.Security
{

    public class HttpProxyModuleHandler
    {

        #region Members

	/// <summary>
	/// These select which trust list GetTrust searches: 1 for the private list, 0 for the public
	/// list.
	/// </summary>
	private const int typePrivate = 1;
	private const int typePublic = 0;
	/// <summary>
	/// Both ports are filled by ReadConfiguration before any comparison. A request whose
	/// SERVER_PORT matches neither port gets no user context from this handler.
	/// </summary>
	private string m_privatePort = string.Empty;
	private string m_publicPort = string.Empty;
	private IHttpModuleHelper m_helper;
	private HttpProxyModuleConfiguration m_config;
        #endregion

        #region Use Constructor
        public HttpProxyModuleHandler(IHttpModuleHelper helper)
        {
            m_helper = helper;
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised only from HandleLogout on idpaction=beginlogout. Exceptions from subscribers that
        /// derive from SystemException are logged at debug level and swallowed.
        /// </summary>
        public event HttpProxyModule.LogoutEventHandler Logout;
	#endregion

        #region IHttpModule Members

        public void Dispose()
        {

        }

        public void Init(IHttpApplication context)
        {
            context.BeginRequest += OnBeginRequest;
        }

        public void PerformDiagnostics(DiagnosticsResult result)
        {

        }
        #endregion

	#region Private Functions
        private void OnBeginRequest(object sender, EventArgs e)
        {
			// Service calls return before configuration is read, so they never fail on missing
			// proxy configuration.
			if (HttpModuleBase.IsServiceCall(m_helper.CurrentHttpContext.Request.Url))
				return;
			
			// Configuration is reread on each request, so the port values compared below always
			// come from the current source.
			ReadConfiguration();
			
			// The ports are compared as plain strings. If both ports are configured to the same
			// value, the public path wins because it is checked first.
			if (m_helper.CurrentHttpContext.Request.ServerVariables["SERVER_PORT"] == m_publicPort)
			{
				OnBeginRequestPublic(sender, e);
			}
			else if (m_helper.CurrentHttpContext.Request.ServerVariables["SERVER_PORT"] == m_privatePort)
			{
				OnBeginRequestPrivate(sender, e);
			}
        }

		/// <summary>
		/// Chooses its source in this order: the file path in appSettings "HttpProxyModuleConfig",
		/// then the domain configuration when ConfigurationManager is initialized. If neither is
		/// available, it logs an error and throws.
		/// </summary>
		private void ReadConfiguration()
		{
			if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["HttpProxyModuleConfig"]))
			{
				using (StreamReader s = new StreamReader(System.Configuration.ConfigurationManager.AppSettings["HttpProxyModuleConfig"]))
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(HttpProxyModuleConfiguration));
					m_config = (HttpProxyModuleConfiguration)xmlSerializer.Deserialize(s);
                }
			}
			else if (ConfigurationManager.IsInitialized)
			{
				ConfigurationSerializer cfg = new ConfigurationSerializer(typeof(HttpProxyModuleConfiguration), ConfigurationManager.GetDomain(m_helper.Domain));
				m_config = (HttpProxyModuleConfiguration)cfg.Deserialize("Common.Web.IDP.HttpModules.HttpProxyModuleConfiguration");
			}
			else
			{
				SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
				throw new CommonException("Configuration for HttpProxyModule is missing", log.ReportError("Configuration for HttpProxyModule is missing"));
        }

			m_publicPort = m_config.PublicPort;
			m_privatePort = m_config.PrivatePort;

			SecurityLog debugLog = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);

			foreach (Trust private_trust in m_config.PrivateTrustList)
			{
			}
			foreach (Trust public_trust in m_config.PublicTrustList)
			{
			}

			// Written once per handled request, because configuration is read on every request.
			debugLog.ReportDebug("HttpProxyModule Started");
		}

		private void OnBeginRequestPublic(object sender, EventArgs e)
		{
			IHttpContext context = m_helper.CurrentHttpContext;
			QueryStrings query = new QueryStrings(context.Request.QueryString.ToString());
			Trust trusted = GetTrust(context.Request.UserHostAddress, typePublic);
			// The cache key is the class name followed by the session id. HandleLogout appends
			// "logout" to the same prefix, so the two entries never share a key.
			StringBuilder auth = new StringBuilder(this.GetType().Name);
			auth.Append(m_helper.SessionId);
			bool isValid = false;
			// user stays null on this path, so addToContext stores an empty UserId.
			string user = null;
			// A cache hit skips the certificate check for the rest of the session. This method
			// only ever stores true, so the else branch below runs only if false was cached under
			// this key.
			if (!m_helper.TryGetCacheValue(auth.ToString(), out isValid))
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = m_helper.CurrentHttpContext.Request.X509Certificate2;
				X509Helper X509helper = new X509Helper(certificate);
				X509helper.AssertValid(trusted.Issuer);
				isValid = true;
				m_helper.AddToCache(auth.ToString(), isValid);
			}

			if (isValid)
			{
				addToContext(trusted, context, user);
			}
			else
			{
				SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
				throw new CommonException("Certificate is not valid", log.ReportError("Certificate is not valid"));
			}

			// Logout handling comes after addToContext, so endlogout can read the Domain and
			// PersonId items set for this request.
			if (query.ContainsKey("idpaction"))
			{
				HandleLogout(query, context);
			}

		}

		/// <summary>
		/// No certificate or cache is involved here. The client IP matching a private trust is the
		/// only check before headers are taken as identity.
		/// </summary>
		private void OnBeginRequestPrivate(object sender, EventArgs e)
		{
			IHttpContext context = m_helper.CurrentHttpContext;
			QueryStrings query = new QueryStrings(context.Request.QueryString.ToString());
			Trust trusted = GetTrust(context.Request.UserHostAddress, typePrivate);
			addToContext(trusted, context, null);

			if (query.ContainsKey("idpaction"))
			{
				HandleLogout(query, context);
			}
		}

		/// <summary>
		/// beginlogout stores idptarget under the session's logout key and raises Logout. endlogout
		/// logs the user and redirects to that stored target. Any other value is only logged as a
		/// warning.
		/// </summary>
		private void HandleLogout(QueryStrings query, IHttpContext context)
		{
			if (query["idpaction"] == "beginlogout")
			{
				if (query.ContainsKey("idptarget"))
				{
					StringBuilder action = new StringBuilder(this.GetType().Name);
					action.Append(m_helper.SessionId);
					action.Append("logout");
					m_helper.AddToCache(action.ToString(), query["idptarget"]);
				}
				if (Logout != null)
				{
					try
					{
						Logout(this, new EventArgs());
					}
					catch (SystemException ex)
					{
						SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
						log.ReportDebug("Logout exception", ex);
					}
				}

			}
			else if (query["idpaction"] == "endlogout")
			{
				StringBuilder action = new StringBuilder(this.GetType().Name);
				action.Append(m_helper.SessionId);
				action.Append("logout");
				string url;
				// This dictionary was set by addToContext earlier in the same request, so the
				// Domain and PersonId keys are present.
				Dictionary<string, string> items = (Dictionary<string, string>)context.Items["PRIVITIA.Welfare.UserContext.Properties"];
				SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);

                log.AddInformation("Domain", items["Domain"]);
                log.AddInformation("PersonId", items["PersonId"]);
                log.ReportDebug("Logged off");

				// The redirect happens only if a target was cached at beginlogout and passes
				// IsLocalUrl. Passing false to Redirect leaves the rest of the request pipeline
				// running.
				if (m_helper.TryGetCacheValue(action.ToString(), out url) && IsLocalUrl(url, context))
				{
					context.Response.Redirect(url, false);
				}
			}
			else
			{
				Dictionary<string, string> items = (Dictionary<string, string>)context.Items["PRIVITIA.Welfare.UserContext.Properties"];
				SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
				log.ReportWarning("Unknown IdpAction " + query["idpaction"]);
			}
		}

		/// <summary>
		/// Rejects empty values and any leading pair of slashes or backslashes, which browsers
		/// treat as another host. An absolute URL passes only for http or https on the request's
		/// own host, compared ignoring case. Anything else passes if it parses as a relative URI.
		/// For example, "/home" is accepted and "//host/x" is rejected.
		/// </summary>
		private static bool IsLocalUrl(string url, IHttpContext context)
		{
			if (string.IsNullOrEmpty(url) || url.StartsWith("//") || url.StartsWith("\\\\") || url.StartsWith("/\\") || url.StartsWith("\\/"))
				return false;
			Uri absolute;
			if (Uri.TryCreate(url, UriKind.Absolute, out absolute))
				return (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
					&& string.Equals(absolute.Host, context.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
			Uri relative;
			return Uri.TryCreate(url, UriKind.Relative, out relative);
		}

		/// <summary>
		/// Maps the role header value to an actor name, for example "2" to "Actor_Client". A null,
		/// empty or unlisted value is logged as an error and throws CommonException.
		/// </summary>
		private string getActor(string role)
		{
			string actor = "";
			switch (role)
			{
				case "1":
					actor = "Actor_Professional";
					break;
				case "2":
					actor = "Actor_Client";
					break;
				case "3":
					actor = "Actor_Relative";
					break;
				default:
					string reason;
					if (string.IsNullOrEmpty(role))
					{
						reason = "Actor is missing in the request, please verify configuration!";
					}
					else
					{
						reason = role + " is not supported value for actors!";
					}
					SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
					throw new CommonException(reason, log.ReportError(reason));
			}
			return actor;
		}

		/// <summary>
		/// Returns the first trust, in configuration order, whose IP segments contain the client
		/// address, so list order decides overlapping ranges. When nothing matches, the failure is
		/// logged at debug level and a CommonException is thrown.
		/// </summary>
		private Trust GetTrust(string clientIP, int type)
		{
			List<Trust> trusts;

			if (type == typePrivate)
				trusts = m_config.PrivateTrustList;
			else
				trusts = m_config.PublicTrustList;

			foreach (Trust trust in trusts)
			{
				NetworkSegments segment = new NetworkSegments(trust.IP);
				if (segment.Exists(clientIP))
				{
					return trust;
				}
			}

			StringBuilder reason = new StringBuilder();
			reason.Append("IP address ");
			reason.Append(clientIP);
			reason.Append(" not trusted.");

			SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
			throw new CommonException(reason.ToString(), log.ReportDebug(reason.ToString()));
		}

		/// <summary>
		/// Header names come from the trust's HttpHeader settings, and Domain comes from the
		/// trust's Customer value. getActor runs before the items are stored, so an unsupported
		/// role throws before anything reaches context.Items.
		/// </summary>
		private void addToContext(Trust trusted, IHttpContext context, string user)
		{
			string userid = null;
			string personid = context.Request.Headers[trusted.HttpHeader.PersonID];
			string role = context.Request.Headers[trusted.HttpHeader.Actor];
			Dictionary<string, string> items = new Dictionary<string, string>();
			// For example, user "u1" with personid "p9" gives UserId "u1 as p9". A null user gives
			// "".
			if (user == null)
				userid = "";
			else
				userid = user + " as " + personid;
			items.Add("PersonId", personid);
			items.Add("UserId", userid);
			items.Add("Actor", getActor(context.Request.Headers[trusted.HttpHeader.Actor]));
			items.Add("Domain", trusted.Customer);
			items.Add("IdpMethod", "proxy");
			// The method and network headers are copied only when the trust names a Method header.
			if (!String.IsNullOrEmpty(trusted.HttpHeader.Method))
			{
				items.Add("MethodTypeID", context.Request.Headers[trusted.HttpHeader.Method]);
				items.Add("NetTypeID", context.Request.Headers[trusted.HttpHeader.Network]);
			}
			context.Items["PRIVITIA.Welfare.UserContext.Properties"] = items;
			context.Items["PRIVITIA.Welfare.UserContext.PersonId"] = personid;
			context.Items["Application.OriginalPath"] = trusted.OriginalPath;

			// The login entry is written only for a request that carries no ASP.NET_SessionId
			// cookie, so later requests in the same session are not logged as logins.
			if (context.Request.Cookies["ASP.NET_SessionId"] == null)
			{
				SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
				log.AddInformation("Domain", items["Domain"]);
				log.AddInformation("PersonId", items["PersonId"]);
				log.AddInformation("Actor", getActor(role));
				log.ReportInformation(personid + " successfully logged in");

				if (!String.IsNullOrEmpty(trusted.HttpHeader.Method))
				{
					SecurityLog log2 = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
					log2.AddInformation("PersonId", personid);
					log2.ReportDebug(personid + "Method = " + context.Request.Headers[trusted.HttpHeader.Method] + "Net = " + context.Request.Headers[trusted.HttpHeader.Network]);
				}
			}
		}
		#endregion
	}

}
