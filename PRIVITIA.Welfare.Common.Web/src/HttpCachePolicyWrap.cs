/*
 * Exposes ASP.NET's response cache policy through IHttpCachePolicy, so callers can set caching
 * headers without depending on the concrete HttpCachePolicy class. Every member forwards unchanged
 * to one wrapped HttpCachePolicyBase. The wrapper keeps no state of its own, and any validation or
 * exception comes from the underlying policy.
 */
using System;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public class HttpCachePolicyWrap : IHttpCachePolicy
    {
        private readonly HttpCachePolicyBase _cachePolicy;

        /// <summary>
        /// The sealed HttpCachePolicy is first wrapped in the standard HttpCachePolicyWrapper, so
        /// both constructors end up forwarding to the same abstract base.
        /// </summary>
        public HttpCachePolicyWrap(HttpCachePolicy cachePolicy)
            :this(new HttpCachePolicyWrapper(cachePolicy))
        {
        }

        /// <summary>
        /// Any HttpCachePolicyBase subclass can be wrapped. The argument is stored unchecked, so a
        /// null policy fails with NullReferenceException on the first forwarded call.
        /// </summary>
        public HttpCachePolicyWrap(HttpCachePolicyBase cachePolicy)
        {
            _cachePolicy = cachePolicy;
        }

        #region IHttpCachePolicy Members

        public void SetNoServerCaching()
        {
            _cachePolicy.SetNoServerCaching();
        }

        public void SetVaryByCustom(string custom)
        {
            _cachePolicy.SetVaryByCustom(custom);
        }

        public void AppendCacheExtension(string extension)
        {
            _cachePolicy.AppendCacheExtension(extension);
        }

        public void SetNoTransforms()
        {
            _cachePolicy.SetNoTransforms();
        }

        /// <summary>
        /// The two overloads follow the framework; the second names the single header field the
        /// cacheability applies to.
        /// </summary>
        public void SetCacheability(HttpCacheability cacheability)
        {
            _cachePolicy.SetCacheability(cacheability);
        }

        public void SetCacheability(HttpCacheability cacheability, string field)
        {
            _cachePolicy.SetCacheability(cacheability, field);
        }

        public void SetNoStore()
        {
            _cachePolicy.SetNoStore();
        }

        public void SetAllowResponseInBrowserHistory(bool allow)
        {
            _cachePolicy.SetAllowResponseInBrowserHistory(allow);
        }

        public void SetRevalidation(HttpCacheRevalidation revalidation)
        {
            _cachePolicy.SetRevalidation(revalidation);
        }

        public void SetETag(string etag)
        {
            _cachePolicy.SetETag(etag);
        }

        public void SetLastModified(DateTime date)
        {
            _cachePolicy.SetLastModified(date);
        }

        public void SetLastModifiedFromFileDependencies()
        {
            _cachePolicy.SetLastModifiedFromFileDependencies();
        }

        public void SetETagFromFileDependencies()
        {
            _cachePolicy.SetETagFromFileDependencies();
        }

        public void SetOmitVaryStar(bool omit)
        {
            _cachePolicy.SetOmitVaryStar(omit);
        }

        /// <summary>
        /// The handler and its data object are registered with the wrapped policy, which decides
        /// when to call them as cached responses are served.
        /// </summary>
        public void AddValidationCallback(HttpCacheValidateHandler handler, object data)
        {
            _cachePolicy.AddValidationCallback(handler, data);
        }

        /// <summary>
        /// The vary-by collections are handed back as the wrapped policy provides them, so varying
        /// is configured by adding entries to them rather than through a setter.
        /// </summary>
        public HttpCacheVaryByContentEncodings VaryByContentEncodings
        {
            get { return _cachePolicy.VaryByContentEncodings; }
        }

        public HttpCacheVaryByHeaders VaryByHeaders
        {
            get { return _cachePolicy.VaryByHeaders; }
        }

        public HttpCacheVaryByParams VaryByParams
        {
            get { return _cachePolicy.VaryByParams; }
        }

        public void SetExpires(DateTime date)
        {
            _cachePolicy.SetExpires(date);
        }

        public void SetMaxAge(TimeSpan delta)
        {
            _cachePolicy.SetMaxAge(delta);
        }

        public void SetProxyMaxAge(TimeSpan delta)
        {
            _cachePolicy.SetProxyMaxAge(delta);
        }

        public void SetSlidingExpiration(bool slide)
        {
            _cachePolicy.SetSlidingExpiration(slide);
        }

        public void SetValidUntilExpires(bool validUntilExpires)
        {
            _cachePolicy.SetValidUntilExpires(validUntilExpires);
        }

        #endregion
    }
}
