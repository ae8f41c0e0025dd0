/*
 * Wraps a remote token service so callers can create and verify access and refresh tokens through
 * plain methods or request/response objects. Each operation fills in a missing domain id from the
 * execution context, resolves the service address, and builds a client: either a REST client or a
 * WCF channel, chosen by a system-domain feature flag. The address comes first from an app
 * setting, then from the constructor URI, then from the domain configuration keyed by a value
 * taken from the token. Errors are converted into a fault or a common exception depending on the
 * calling style, except that the contract methods and the string-based CreateAccessToken rethrow
 * unchanged when the REST feature is on.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;
using PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;

#endregion


namespace PRIVITIA.Welfare.Common.ServiceModel
{
	public class TokenService : ITokenService
	{
		#region Constants

		/// <summary>
		/// Path segment appended to (WCF) or stripped from (REST) the service address by
		/// AppendEndpoint.
		/// </summary>
		private const string TokenServiceEndpoint = "TokenService";

		#endregion

		#region Fields

		/// <summary>
		/// Supplies the current domain id and is passed to UserContextBehavior and to error
		/// reporting.
		/// </summary>
		private readonly IExecutionContext _context;
		/// <summary>
		/// Constructor URI after AppendEndpoint; null or empty means the address is resolved per
		/// call in GetTokenServiceUri.
		/// </summary>
		private readonly string _uri;

		#endregion

		#region Constructors

		/// <summary>
		/// An empty or null domainId yields a default GenericConfigurationDomain rather than one
		/// built from the id.
		/// </summary>
		public TokenService(string domainId, string uri = null)
			: this(string.IsNullOrEmpty(domainId) ? new GenericConfigurationDomain() : new GenericConfigurationDomain(domainId), uri)
		{
		}

		public TokenService(IConfigurationDomain domain, string uri = null)
			: this(domain == null ? new ExecutionContext() : new ExecutionContext(domain), uri)
		{
		}

		public TokenService(IExecutionContext context, string uri = null)
		{
			// A null context falls back to a default ExecutionContext, so DomainId can always
			// dereference _context.
			_context = context ?? new ExecutionContext();
			_uri = AppendEndpoint(uri);
		}

		#endregion

		#region Properties

		private string DomainId
		{
			get
			{
				return _context.CurrentDomain.DomainId;
			}
		}

		/// <summary>
		/// Reads appSettings keyed by the runtime type's full name plus the given name, so a
		/// subclass reads its own keys; a missing key returns null.
		/// </summary>
		private string this[string name]
		{
			get
			{
				string settingName = GetType().FullName + "." + name;
				return System.Configuration.ConfigurationManager.AppSettings[settingName];
			}
		}

		#endregion

		#region ITokenService Members

		public CreateAccessTokenResponse CreateAccessToken(CreateAccessTokenRequest request)
		{
			// A null request is replaced so DomainId can be filled; the caller's own request
			// object is otherwise modified in place.
			request = request ?? new CreateAccessTokenRequest();

			if (string.IsNullOrEmpty(request.DomainId))
			{
				request.DomainId = DomainId;
			}

			try
			{
				using (IWcfClient<ITokenService> client = CreateClient())
				{
					return client.Channel.CreateAccessToken(request);
				}
			}
			catch (Exception exception)
			{
				// With the REST feature on, the original exception propagates as is instead of
				// being wrapped in a fault.
				if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
				{
					throw;
				}

				throw ToFaultException(exception);
			}
		}

		public CreateRefreshTokenResponse CreateRefreshToken(CreateRefreshTokenRequest request)
		{
			request = request ?? new CreateRefreshTokenRequest();

			if (string.IsNullOrEmpty(request.DomainId))
			{
				request.DomainId = DomainId;
			}

			try
			{
				using (IWcfClient<ITokenService> client = CreateClient())
				{
					return client.Channel.CreateRefreshToken(request);
				}
			}
			catch (Exception exception)
			{
				if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
				{
					throw;
				}

				throw ToFaultException(exception);
			}
		}

		public VerifyAccessTokenResponse VerifyAccessToken(VerifyAccessTokenRequest request)
		{
			request = request ?? new VerifyAccessTokenRequest();

			if (string.IsNullOrEmpty(request.DomainId))
			{
				request.DomainId = DomainId;
			}

			try
			{
				// The verify overloads pass the request so the token inside it can pick the
				// service address.
				using (IWcfClient<ITokenService> client = CreateClient(request))
				{
					return client.Channel.VerifyAccessToken(request);
				}
			}
			catch (Exception exception)
			{
				if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
				{
					throw;
				}

				throw ToFaultException(exception);
			}
		}

		public VerifyRefreshTokenResponse VerifyRefreshToken(VerifyRefreshTokenRequest request)
		{
			request = request ?? new VerifyRefreshTokenRequest();

			if (string.IsNullOrEmpty(request.DomainId))
			{
				request.DomainId = DomainId;
			}

			try
			{
				using (IWcfClient<ITokenService> client = CreateClient(request))
				{
					return client.Channel.VerifyRefreshToken(request);
				}
			}
			catch (Exception exception)
			{
				if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
				{
					throw;
				}

				throw ToFaultException(exception);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Uses an empty scope.
		/// </summary>
		public string CreateAccessToken(string clientId, TimeSpan lifetime, Dictionary<string, string> properties)
		{
			return CreateAccessToken(clientId, lifetime, properties, string.Empty);
		}

		public string CreateAccessToken(string clientId, TimeSpan lifetime, Dictionary<string, string> properties, string scope)
		{
			var request = new CreateAccessTokenRequest
			              {
                              ClientId = clientId,
                              DomainId = DomainId,
                              Lifetime = lifetime,
                              Properties = properties,
                              Scope = scope
                          };

			try
			{
				// Uses the no-argument CreateClient, so the address never depends on a token here.
				using (IWcfClient<ITokenService> client = CreateClient())
				{
					return client.Channel.CreateAccessToken(request).AccessToken;
				}
			}
			catch (CommonException<TokenService>)
			{
                // Already the typed exception, for example the one GetTokenServiceUri throws, so
                // it is not wrapped a second time.
                throw;
			}
			catch (Exception exception)
			{
				if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
				{
					throw;
				}

				throw ToCommonException(exception);
			}
		}

		/// <summary>
		/// Both shorter overloads fill the missing scope and client id with empty strings.
		/// </summary>
		public Token VerifyAccessToken(string accessToken)
		{
			return VerifyAccessToken(accessToken, string.Empty);
		}

		public Token VerifyAccessToken(string accessToken, string scope)
		{
			return VerifyAccessToken(accessToken, scope, string.Empty);
		}

		public Token VerifyAccessToken(string accessToken, string scope, string clientId)
		{
			var request = new VerifyAccessTokenRequest
			              {
                              AccessToken = accessToken,
                              ClientId = clientId,
                              DomainId = DomainId,
                              Scope = scope
                          };

			try
			{
				using (IWcfClient<ITokenService> client = CreateClient(request))
				{
					return client.Channel.VerifyAccessToken(request).Token;
				}
			}
			catch (CommonException<TokenService>)
			{
				throw;
			}
			catch (Exception exception)
			{
				// Unlike the other operations, this path has no REST-feature rethrow and always
				// converts the error.
				throw ToCommonException(exception);
			}
		}

		private static string AppendEndpoint(string uri)
		{
			if (string.IsNullOrEmpty(uri))
			{
				return uri;
			}

            if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
			{
				if (uri.EndsWith("/" + TokenServiceEndpoint))
				{
					// Safe to use LastIndexOf here because EndsWith just confirmed the segment is
					// at the end.
					var index = uri.LastIndexOf("/TokenService");
					return uri.Substring(0, index);
				}

				return uri;
			}

			var builder = new UriBuilder(uri);
			string path = builder.Path;

			if (path.EndsWith("/" + TokenServiceEndpoint))
			{
				return uri;
			}

			// Avoids a double slash: path "/" becomes "/TokenService", path "/app" becomes
			// "/app/TokenService".
			builder.Path = path.EndsWith("/")
							? path + TokenServiceEndpoint
							: path + "/" + TokenServiceEndpoint;

			return builder.Uri.ToString();
		}

		private IWcfClient<ITokenService> CreateClient()
		{
			return CreateClient(GetTokenServiceUri());
		}

		private IWcfClient<ITokenService> CreateClient(VerifyAccessTokenRequest request)
		{
			// A null request resolves the address from the context's domain id with the "token"
			// key fallback.
			return CreateClient(GetTokenServiceUri(request == null ? null : request.DomainId, request == null ? null : request.AccessToken));
		}

		private IWcfClient<ITokenService> CreateClient(VerifyRefreshTokenRequest request)
		{
			return CreateClient(GetTokenServiceUri(request == null ? null : request.DomainId, request == null ? null : request.RefreshToken));
		}

		private IWcfClient<ITokenService> CreateClient(string uri)
		{
			// Throws from the Uri constructor if the resolved string is not an absolute URI.
			return CreateClient(new Uri(uri));
		}

		private IWcfClient<ITokenService> CreateClient(Uri uri)
		{
			if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
			{
				// e.g. https://host.domain.name/Dev/SS/IP/V1/IdentityProvider.svc

				var path = uri.ToString();
				var idx = path.IndexOf("V1/IdentityProvider.svc", StringComparison.InvariantCultureIgnoreCase);

				if (idx >= 0)
				{
					path = path.Substring(0, idx);
				}

				if (!path.EndsWith("/"))
				{
					path += "/";
				}

				return new RestTokenService(new Uri(path));
			}

			var factory = new System.ServiceModel.ChannelFactory<ITokenService>(GetTokenServiceBinding(uri));

			// HMAC verification can be turned off by a feature
			if (!FeatureControl.HasFeature(ConfigurationManager.SystemDomain, "Common.Features.DoNotUseHMAC"))
			{
				factory.Endpoint.Behaviors.Add(new HmacVerificationEndpointBehavior());
			}

            // Added on every WCF channel, after the optional HMAC behavior, so the context travels
            // with each call.
            factory.Endpoint.Behaviors.Add(new UserContextBehavior(_context, AuthenticationScheme.None));

			// The final address is the URI with "/TokenService" ensured, followed by the
			// contract's name as another segment.
			string address = AppendEndpoint(uri.ToString()) + "/" + ContractInfo<ITokenService>.GetName();

			return new WcfClient<ITokenService>(factory.CreateChannel(address: new EndpointAddress(address)));
		}

		private Binding GetTokenServiceBinding(Uri uri)
		{
			// From configuration
			switch (this["Binding"] + string.Empty)
			{
				case "BasicHttpBinding":
					return new BasicHttpBinding();

				case "BasicHttpsBinding":
					return new BasicHttpsBinding();
			}

			// From URI
			if (uri.Scheme == Uri.UriSchemeHttps)
			{
				return new BasicHttpsBinaryBinding();
			}

			return new BasicHttpBinaryBinding();
		}

		/// <summary>
		/// Precedence: the type's "Uri" app setting, then the constructor URI, then a lookup in the
		/// domain's configuration. The first two are returned without further lookup.
		/// </summary>
		private string GetTokenServiceUri(string domainId = null, string token = null)
		{
			string uri = this["Uri"];

			if (!string.IsNullOrEmpty(uri))
			{
				return uri;
			}

			if (!string.IsNullOrEmpty(_uri))
			{
				return _uri;
			}

            string mak = AccessToken.GetMak(token);

            if (string.IsNullOrEmpty(mak))
            {
                mak = "token";
            }

            // The request's domain id wins; otherwise the context's current domain is used.
            domainId = domainId ?? DomainId;

			try
			{
				uri = ConfigurationManager.GetReader(domainId).ReadUri("mak://" + mak).ToString();
				return AppendEndpoint(uri);
			}
			catch (Exception exception)
			{
				SysLogBase log = new SysLog(ConfigurationManager.ApplicationKey, domainId);
                log.AddInformation("Meta address key", mak);

                // The logged reference code is carried in the thrown exception, with error id 300,
                // so callers can correlate the failure.
                string referenceCode = log.ReportInformation("Cannot resolve TokenService URI from the access token", exception);

                throw new CommonException<TokenService>("Invalid access token", referenceCode, 300, exception);
			}
		}

		/// <summary>
		/// Keeps message, correlation id and error id from a CommonException or a
		/// TokenServiceFault; anything else goes through ErrorHandler.
		/// </summary>
		private CommonException<TokenService> ToCommonException(Exception exception, string operation = null)
		{
			if (exception is CommonException)
			{
				var common = exception as CommonException;
				return new CommonException<TokenService>(common.Message, common.CorrelationId,
														 common.ErrorId, common);
			}

			if (exception is FaultException<TokenServiceFault>)
			{
				var fault = exception as FaultException<TokenServiceFault>;
				return new CommonException<TokenService>(fault.Message, fault.Detail.CorrelationId,
														 fault.Detail.ErrorId, exception);
			}

			// StackFrame(1) names the method that called this helper, e.g. "CreateAccessToken", as
			// the operation.
			operation = operation ?? new StackFrame(1).GetMethod().Name;

			return
				ErrorHandler.CreateFromSystemException<TokenService>(null, ConfigurationManager.ApplicationKey,
																	 operation,
																	 new ExecutionContext(_context), exception);
		}

		private FaultException<TokenServiceFault> ToFaultException(Exception exception, string operation = null)
		{
			// An existing typed fault is returned as is, keeping its detail.
			if (exception is FaultException<TokenServiceFault>)
			{
				return exception as FaultException<TokenServiceFault>;
			}

			CommonException common = exception as CommonException ?? ErrorHandler.CreateFromSystemException(
																		  null, ConfigurationManager.ApplicationKey,
																		  operation ??
																		  new StackFrame(1).GetMethod().Name,
																		  new ExecutionContext(_context), exception);
			// The fault carries the same error id, message and correlation id as the common
			// exception it came from.
			return ErrorHandler.CreateSenderException(new TokenServiceFault(common.ErrorId, common.Message, common.CorrelationId));
		}

		#endregion
	}
}
