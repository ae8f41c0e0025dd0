/*
 * Calls an identity authority service to authenticate users and to change passwords, returning
 * either a bool or an AuthenticationResult. Every call builds a fresh client in CreateClient. That
 * client is a REST client when the System_UseRestIpService feature is on and the method key is in
 * IpServiceMethods, and otherwise a WCF channel with a binary HTTP or HTTPS binding. The
 * constructor normalizes the URI once through AppendEndpoint, and CreateClient strips it back for
 * REST. Exceptions from the service call are logged together with the URI and the method key, then
 * turned into a failed result.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.ServiceModel.Security;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.Diagnostics;
using System.ServiceModel;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.Configuration;
using System.Linq;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.Web.Security
{
	public class IdentityAuthorityClient : IAuthentication, IAuthenticationEx
	{
        private const string IdentityAuthorityEndpoint = "IdentityAuthority";

		private readonly Uri _uri;
		private readonly string _methodKey;
        /// <summary>
        /// Method keys are matched here without regard to case.
        /// </summary>
        private static readonly HashSet<string> IpServiceMethods = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "artifact",
                "securityid",
                "tss",
                "token"
            };

        private bool IsRestIpServiceMethod
        {
            get
            {
                // The feature flag is read again on every access, so a change in it affects the
                // next call.
                return FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService") && IpServiceMethods.Contains(_methodKey);
            }
        }

		public IdentityAuthorityClient(Uri uri, string methodKey)
		{
			// When the feature is on, AppendEndpoint leaves the URI unchanged, even for methods
			// outside IpServiceMethods. Those methods then get a WCF channel on the bare URI.
			_uri = new Uri(AppendEndpoint(uri.ToString()));
			_methodKey = methodKey;
		}

		public bool Authenticate(Dictionary<string, string> userCredentials, out Dictionary<string, string> userProperties)
		{
			userProperties = null;
			AuthenticationResponseStatus status = 0;
			IIdentityAuthority client = CreateClient();
			bool exceptionRaised = false;
			try
			{
				AuthenticationResponse response = client.Authenticate(new AuthenticationMessage { Method = _methodKey, UserCredentials = userCredentials });
				status = response.Status;
				// userProperties stays null unless the response status is Success.
				if (status == AuthenticationResponseStatus.Success)
					userProperties = response.UserProperties;
			}
			catch (CommunicationException error)
			{
				exceptionRaised = true;
				Log("IAuthentication, Failed to authenticate", error);
			}
			catch (TimeoutException error)
			{
				exceptionRaised = true;
				Log("IAuthentication, Failed to authenticate", error);
			}
			catch (Exception error)
			{
				exceptionRaised = true;
				Log("IAuthentication, Failed to authenticate", error);
			}
			finally
			{
                // After a failure, a WCF channel is aborted, because a faulted channel cannot be
                // closed normally. A REST client that failed is left as it is. After a success,
                // the client is disposed through the WcfClient wrapper.
                if (exceptionRaised && !IsRestIpServiceMethod)
					((ICommunicationObject)client).Abort();
				else if (!exceptionRaised)
					new WcfClient<IIdentityAuthority>(client).Dispose();
			}
			return status == AuthenticationResponseStatus.Success;
		}

		private void Log(string message, Exception e)
		{
            // A new log is created for each report, and the URI and the method key are attached to
            // it.
            SysLogBase log = new SysLog("IdentityAuthorityClient", ConfigurationManager.SystemDomain);
			log.AddInformation("Uri", _uri.ToString());
			log.AddInformation("Method", _methodKey);
			log.ReportError(message, e);
		}

		private static string AppendEndpoint(string uri)
		{
			if (string.IsNullOrEmpty(uri))
				return uri;

            if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
                return uri;

			UriBuilder uriBuilder = new UriBuilder(uri);
			string path = uriBuilder.Path;
			if (path.EndsWith("/" + IdentityAuthorityEndpoint))
				return uri;

			uriBuilder.Path = path.EndsWith("/") ? path + IdentityAuthorityEndpoint : path + "/" + IdentityAuthorityEndpoint;
			return uriBuilder.Uri.ToString();
		}

		private IIdentityAuthority CreateClient()
		{

            if (IsRestIpServiceMethod)
            {
                // removing endpoints!
                string str = _uri.ToString();
                int idx = str.IndexOf("V1/IdentityProvider.svc", StringComparison.InvariantCultureIgnoreCase);
                if (idx >= 0)
                    str = str.Substring(0, idx);
                if (str.EndsWith("/" + IdentityAuthorityEndpoint))
                {
                    idx = str.LastIndexOf("/" + IdentityAuthorityEndpoint);
                    str = str.Substring(0, idx);
                }
                if (!str.EndsWith("/"))
                    str += '/';

                return new RestIdentityAuthority(new Uri(str));
            }

            EndpointAddress address = new EndpointAddress(_uri);
            // Uri.Scheme is lowercase, so this matches any https URI. Every other scheme gets the
            // plain HTTP binding.
            if (_uri.Scheme == "https")
				return System.ServiceModel.ChannelFactory<IIdentityAuthority>.CreateChannel(new BasicHttpsBinaryBinding(), address);

			return System.ServiceModel.ChannelFactory<IIdentityAuthority>.CreateChannel(new BasicHttpBinaryBinding(), address);
		}

		AuthenticationResult IAuthenticationEx.Authenticate(Dictionary<string, string> userCredentials, out Dictionary<string, string> userProperties)
		{
			// Unlike the bool overload, userProperties starts as an empty dictionary, never null,
			// and is replaced only on Success.
			userProperties = new Dictionary<string, string>();
			IIdentityAuthority client = CreateClient();
			try
			{
				AuthenticationResponse response = client.Authenticate(new AuthenticationMessage { Method = _methodKey, UserCredentials = userCredentials });
				// The client is disposed before the status is examined. An exception thrown by the
				// disposal lands in the catch blocks below and aborts the client.
				new WcfClient<IIdentityAuthority>(client).Dispose();
				// Service status Error maps to UnexpectedError, while any status not listed maps
				// to the general Error result.
				switch (response.Status)
				{
					case AuthenticationResponseStatus.Success:
						userProperties = response.UserProperties;
						return AuthenticationResult.Success;
					case AuthenticationResponseStatus.InvalidCredentials:
						return AuthenticationResult.InvalidCredentials;
					case AuthenticationResponseStatus.Error:
						return AuthenticationResult.UnexpectedError;
					default:
						return AuthenticationResult.Error;
				}
			}
			catch (CommunicationException error)
			{
				((ICommunicationObject)client).Abort();
				Log("IAuthenticationEx, Failed to authenticate", error);
				return AuthenticationResult.FaultException;
			}
			catch (TimeoutException error)
			{
				((ICommunicationObject)client).Abort();
				Log("IAuthenticationEx, Failed to authenticate", error);
				return AuthenticationResult.Timeout;
			}
			catch (Exception error)
			{
				((ICommunicationObject)client).Abort();
				Log("IAuthenticationEx, Failed to authenticate", error);
				return AuthenticationResult.UnexpectedError;
			}
		}

		public AuthenticationResult ChangePassword(string newPassword, Dictionary<string, string> userProperties)
		{
			ChangePasswordResponseStatus status = 0;
			IIdentityAuthority client = CreateClient();
			try
			{
				ChangePasswordResponse response = client.ChangePassword(new ChangePasswordMessage { NewPassword = newPassword, Method = _methodKey, UserProperties = userProperties });
				status = response.Status;
				new WcfClient<IIdentityAuthority>(client).Dispose();
			}
			catch (CommunicationException error)
			{
				((ICommunicationObject)client).Abort();
				Log("IAuthenticationEx, Failed to change password", error);
			}
			catch (TimeoutException error)
			{
				((ICommunicationObject)client).Abort();
				Log("IAuthenticationEx, Failed to change password", error);
			}
			catch (Exception error)
			{
				((ICommunicationObject)client).Abort();
				Log("IAuthenticationEx, Failed to change password", error);
			}
			// A failed call leaves status at its initial 0. Any status other than Success,
			// including that one, reports Error.
			if (status != ChangePasswordResponseStatus.Success)
				return AuthenticationResult.Error;
			return AuthenticationResult.Success;
		}
	}
}
