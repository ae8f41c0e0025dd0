/*
 * Pulls a client certificate and a client IP from a request; LoadBalancedRequestHelper implements
 * it explicitly behind static wrappers.
 */
using PRIVITIA.Welfare.Common.Diagnostics;
using System;
using System.Security.Cryptography.X509Certificates;

namespace PRIVITIA.Welfare.Common.Web.Helpers
{
    public interface ILoadBalancedRequestHelper
    {
        X509Certificate2 GetCertificate(IHttpRequest request, Func<ISysLogBase> getLogFunc);
        string GetRemoteIp(IHttpRequest request);
    }
}
