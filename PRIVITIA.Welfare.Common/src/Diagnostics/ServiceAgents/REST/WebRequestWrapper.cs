/*
 * Wraps one HttpWebRequest at a time. Create builds the request with a JSON Accept header and the
 * given method, adds a JSON content type for POST, and returns the wrapper itself. Callers then
 * chain ApplyAuthentication and GetRequestStream on that same request and take it from Request to
 * send it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;

namespace PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.REST
{
    /// <summary>
    /// A simple wrapper for a WebRequest to provide easier testability
    /// </summary>
    public class WebRequestWrapper : IWebRequestWrapper
    {
        /// <summary>
        /// Replaced on each Create; before the first Create, Request returns null and Method throws
        /// a NullReferenceException.
        /// </summary>
        private HttpWebRequest _request;

        public string Method => _request.Method;
        public HttpWebRequest Request => _request;
        
        public IWebRequestWrapper Create(Uri uri, string method)
        {
            _request = (HttpWebRequest)WebRequest.Create(uri);
            _request.Accept = "application/json";
            _request.Method = method;

            // Compared case-insensitively, so "post" also gets the JSON content type.
            if (method.Equals(HttpMethod.Post.Method, StringComparison.OrdinalIgnoreCase))
                _request.ContentType = "application/json";

            return this;
        }

        public virtual Stream GetRequestStream()
        {
            return _request.GetRequestStream();
        }

        /// <exception cref="System.ApplicationException">AuthenticatedMessageFactory: missing identity key</exception>
        public void ApplyAuthentication(IAuthDataFactory authDataFactory)
        {
            // Headers are added only when the factory passes the IsNotNull check; otherwise the
            // request goes out without authentication headers.
            if (authDataFactory.IsNotNull())
            {
                // With AuthDataFactory this makes the identity-provider call and can throw
                // ApplicationException when no identity key is found.
                var authData = authDataFactory.CreateAuthData();

                // Always set, even when the artifact is empty, which gives "Artifact " followed by
                // nothing.
                _request.Headers.Add("Authorization", "Artifact " + authData.ArtifactData.Artifact);

                // The optional headers are added only when their values are non-empty.
                if (!string.IsNullOrEmpty(authData.AuthorizationContext))
                    _request.Headers.Add("AuthorizationContext", authData.AuthorizationContext);

                if (!string.IsNullOrEmpty(authData.ArtifactData.ActiveRoleId))
                    _request.Headers.Add("ActiveRoleId", authData.ArtifactData.ActiveRoleId);

                if (!string.IsNullOrEmpty(authData.ArtifactData.UICulture))
                    _request.Headers.Add("UiCulture", authData.ArtifactData.UICulture);
            }
        }
    }
}
