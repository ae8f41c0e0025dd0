/*
 * The ASP.NET application cache as HttpModuleHelper uses it (CacheWrap forwards to HttpRuntime.Cache).
 */
using System;
using System.Web.Caching;

namespace PRIVITIA.Welfare.Common.Web
{
    public interface ICache
    {
        object this[string parameterName] { get; set; }
        void Insert(string key, object value, CacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallback);
        object Remove(string key);
    }
}
