/*
 * Extracts the client certificate and client IP address from an incoming request, taking them
 * either from headers set by a load balancer or from the connection itself, as
 * IHelperConfiguration decides. The static overloads wrap HttpListenerRequest as IHttpRequest and
 * turn a plain logger into a log factory. They then call the explicit interface methods on a fresh
 * instance that reads the default configuration. Certificates arrive in headers as PEM text:
 * DecodeCertificateBase64 parses it and EncodeCertificateBase64 produces the same single-line
 * form.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Web;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Web.Helpers;

namespace PRIVITIA.Welfare.Common.Web.Helpers
{
    public class LoadBalancedRequestHelper : ILoadBalancedRequestHelper
    {
        private const string CertificateTemplate = "-----BEGIN CERTIFICATE-----{0}-----END CERTIFICATE-----";
        /// <summary>
        /// The capture group takes everything between the BEGIN and END markers. Input has its
        /// newlines removed first, because '.' does not match a line feed.
        /// </summary>
        private static readonly Regex CertificateRegex = new Regex(string.Format(CertificateTemplate, "(.*)"));
        private readonly IHelperConfiguration _configuration;

        public LoadBalancedRequestHelper() : this(null)
        {
        }

        public LoadBalancedRequestHelper(IHelperConfiguration configuration)
        {
            // A null configuration falls back to the default, so the parameterless constructor
            // gives a helper that reads the system domain.
            _configuration = configuration ?? new HelperConfiguration();
        }
        
        /// <summary>
        /// A new instance on every access, so each static call builds a fresh HelperConfiguration
        /// and reads the settings again.
        /// </summary>
        private static ILoadBalancedRequestHelper Implementation => new LoadBalancedRequestHelper();

        X509Certificate2 ILoadBalancedRequestHelper.GetCertificate(IHttpRequest request, Func<ISysLogBase> getLogFunc)
        {
            // With load balancer headers on, the certificate comes only from the header and the
            // TLS connection is not consulted, even when the header is absent.
            if (_configuration.UseLoadBalancerHeaders)
            {
                var headerValue = request.Headers[_configuration.ClientCertificateHeader];

                // The log factory is optional; with no factory, or one that returns null, messages
                // go to a NullSysLog.
                var log = getLogFunc?.Invoke() ?? new NullSysLog();

                log.AddInformation("ClientCertificateHeader", _configuration.ClientCertificateHeader);

                if (string.IsNullOrEmpty(headerValue))
                {
                    log.ReportInformation("No certificate in HTTP Header.");
                    return null;
                }

                log.AddInformation("ClientCertificate", headerValue);
                log.ReportDebug("Certificate found in HTTP Header.");

                // Decoding is done only when configured and happens before PEM parsing, so
                // percent-encoded markers and base64 characters become plain text for the regex
                // and the base64 decoder.
                if (_configuration.UrlDecodeClientCertificate)
                {
                    headerValue = HttpUtility.UrlDecode(headerValue);
                }

                // Passes the factory rather than the log, so decode failures are reported through
                // a log obtained again inside the decoder.
                return DecodeCertificateBase64(headerValue, getLogFunc);
            }

            // Without load balancer headers, a certificate is read only over a secure connection;
            // plain HTTP yields null.
            return request.IsSecureConnection ? TryGetCertificate(request) : null;
        }

        string ILoadBalancedRequestHelper.GetRemoteIp(IHttpRequest request)
        {
            var usingAlb = _configuration.UseLoadBalancerHeaders;
            // A missing or empty X-Forwarded-For falls through to the socket address even when
            // load balancer headers are enabled.
            if (usingAlb)
            {
                var xff = request.Headers["X-Forwarded-For"];
                if (!string.IsNullOrEmpty(xff))
                {
                    return GetClientAddressFromXff(xff);
                }
            }

            return request.RemoteEndPoint != null ? request.RemoteEndPoint.Address.ToString() : "0.0.0.0";
        }

        public static string GetClientAddressFromXff(string xForwardedFor)
        {
            // Takes the first comma-separated entry with no trimming: 'client, proxy' gives
            // 'client', while ' client,proxy' keeps its leading space. Null input returns null.
            return xForwardedFor?.Split(',')[0];
        }

        public static X509Certificate2 GetCertificate(HttpListenerRequest request, ISysLogBase logger = null)
        {
            return GetCertificate(new HttpListenerRequestWrap(request), logger);
        }
        
        public static X509Certificate2 GetCertificate(HttpListenerRequest request, Func<ISysLogBase> getLogFunc)
        {
            return GetCertificate(new HttpListenerRequestWrap(request), getLogFunc);
        }

        public static X509Certificate2 GetCertificate(IHttpRequest request, ISysLogBase logger = null)
        {
            // Wraps the logger in a factory; a null logger becomes a NullSysLog when the factory
            // is called.
            return GetCertificate(request, () => logger ?? new NullSysLog());
        }

        public static X509Certificate2 GetCertificate(IHttpRequest request, Func<ISysLogBase> getLogFunc)
        {
            return Implementation.GetCertificate(request, getLogFunc);
        }

        public static string GetRemoteIp(HttpListenerRequest request)
        {
            return GetRemoteIp(new HttpListenerRequestWrap(request));
        }

        public static string GetRemoteIp(IHttpRequest request)
        {
            return Implementation.GetRemoteIp(request);
        }

        public static X509Certificate2 DecodeCertificateBase64(string certificateAsPem, ISysLogBase log = null)
        {
            return DecodeCertificateBase64(certificateAsPem, () => log ?? new NullSysLog());
        }

        public static X509Certificate2 DecodeCertificateBase64(string certificateAsBase64, Func<ISysLogBase> getLogFunc)
        {
            try
            {
                // Null input becomes empty here, then fails the emptiness check below and is
                // logged as a warning.
                var data = StripNewlines(certificateAsBase64);

                var match = CertificateRegex.Match(data);
                // Without markers, the whole stripped string is treated as bare base64.
                data = match.Success ? match.Groups[1].Value : data;

                // Covers both empty input and markers with nothing between them.
                if (string.IsNullOrEmpty(data))
                {
                    throw new ArgumentException("No certificate data.");
                }

                var rawData = Convert.FromBase64String(data);
                return new X509Certificate2(rawData);
            }
            catch (Exception e)
            {
                // Any failure, including invalid base64 or invalid certificate bytes, is logged
                // together with the raw input and becomes a null result, so callers never see the
                // exception.
                var log = getLogFunc?.Invoke() ?? new NullSysLog();

                log.AddInformation("Certificate", certificateAsBase64);
                log.ReportWarning("Failed to decode certificate from Base64 (PEM format).", e);
                return null;
            }
        }

        public static string EncodeCertificateBase64(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            return EncodeCertificateBase64(certificate.RawData);
        }

        public static string EncodeCertificateBase64(byte[] certificateData)
        {
            if (certificateData == null)
            {
                throw new ArgumentNullException("certificateData");
            }
            var base64 = Convert.ToBase64String(certificateData);

            // The output has no line breaks, just the base64 on one line between the markers,
            // which DecodeCertificateBase64 reads back.
            return string.Format(CertificateTemplate, base64);
        }

        private static string StripNewlines(string s)
        {
            s = s ?? string.Empty;
            s = s.Replace("\r\n", string.Empty); // Windows
            s = s.Replace("\n", string.Empty);   // Unix
            return s;
        }
        
        private static X509Certificate2 TryGetCertificate(IHttpRequest request)
        {
            try
            {
                return request.X509Certificate2;
            }
            catch (System.Security.SecurityException)
            {
                // If the listener does not require a client certificate this will throw a security exception.
                return null;
            }
        }
    }
}
