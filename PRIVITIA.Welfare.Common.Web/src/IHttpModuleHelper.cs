/*
 * What the HTTP module handlers need from their host: the current context, the user's meta domain
 * and culture, a cache and logging (HttpModuleHelper is the ASP.NET implementation).
 */
using System.Globalization;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Web
{
    public interface IHttpModuleHelper
    {
        string SessionId { get; }
        string ApplicationKey { get; }
        string CurrentModule { get; }
        string SafeDomain { get; }
        string Domain { get; set; }
        IHttpContext CurrentHttpContext { get; }
        ICache Cache { get; }

        bool TryGetCacheValue<T>(string key, out T value);
        ConfigurationDomain GetUserConfigurationDomain();
        CultureInfo GetCurrentCulture();
        CultureInfo GetCurrentUICulture(UserContextSettings settings);
        void AddToInfinityCache(string key, object value);
        void AddToCache(string key, object value);
        void RemoveFromCache(string key);
        void WriteDebugLog(string user, string msg);
        void WriteInfoLog(string domain, string user, string role, string msg);
        void ApplicationCompleteRequest();
    }
}
