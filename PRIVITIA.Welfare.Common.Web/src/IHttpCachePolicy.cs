/*
 * Abstracts response cache control through members whose signatures match
 * System.Web.HttpCachePolicy. An implementation can forward each call to that class, and code can
 * set caching through an interface.
 */
using System;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public interface IHttpCachePolicy
    {
        void SetNoServerCaching();
        void SetVaryByCustom(string custom);
        void AppendCacheExtension(string extension);
        void SetNoTransforms();
        void SetCacheability(HttpCacheability cacheability);
        void SetCacheability(HttpCacheability cacheability, string field);
        void SetNoStore();
        void SetExpires(DateTime date);
        void SetMaxAge(TimeSpan delta);
        void SetProxyMaxAge(TimeSpan delta);
        void SetSlidingExpiration(bool slide);
        void SetValidUntilExpires(bool validUntilExpires);
        void SetAllowResponseInBrowserHistory(bool allow);
        void SetRevalidation(HttpCacheRevalidation revalidation);
        void SetETag(string etag);
        void SetLastModified(DateTime date);
        void SetLastModifiedFromFileDependencies();
        void SetETagFromFileDependencies();
        void SetOmitVaryStar(bool omit);
        /// <summary>
        /// Registers a validation callback together with a caller-supplied state object that is
        /// handed back to it.
        /// </summary>
        void AddValidationCallback(HttpCacheValidateHandler handler, Object data);
        HttpCacheVaryByContentEncodings VaryByContentEncodings { get; }
        HttpCacheVaryByHeaders VaryByHeaders { get; }
        HttpCacheVaryByParams VaryByParams { get; }
    }
}
