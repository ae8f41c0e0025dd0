using System.Linq;
using System.Web;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Provides utility methods for extracting information from an HTTP request.
    /// </summary>
    public static class HttpRequestInfo
    {
        /// <summary>
        /// Gets the host address of a request.
        /// </summary>
        /// <param name="request">The HTTP request.</param>
        /// <returns>
        /// The host address of the request.
        /// </returns>
        public static string GetHostAddress(HttpRequestBase request)
        {
            var forwardedFor = request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrEmpty(forwardedFor))
            {
                return forwardedFor.Split(',')[0].Trim();
            }
            return request.UserHostAddress;
        }

        /// <summary>
        /// Gets the proxy addresses used in the request, including the host address.
        /// </summary>
        /// <param name="request">The HTTP request.</param>
        /// <returns>A comma-separated list of proxy addresses, or <c>null</c> if no proxies are used.</returns>
        public static string GetProxyAddresses(HttpRequestBase request)
        {
            var forwardedFor = request.Headers["X-Forwarded-For"];
            if (string.IsNullOrWhiteSpace(forwardedFor))
                return null; // no forwarded-for, so no proxy
            var proxies = forwardedFor.Split(',').Skip(1).Select(i => i.Trim()).ToList(); // skip the 1st one
                                                                                          // first one is client
            proxies.Add(request.UserHostAddress); // add UserHostAddress: when behind a proxy, it is the proxy IP!
            return string.Join(", ", proxies.ToArray()); // re-assemble as a comma-separated string
        }
    }
}
