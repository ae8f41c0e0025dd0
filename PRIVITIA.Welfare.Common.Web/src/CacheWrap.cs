/*
 * Adapts the process-wide ASP.NET runtime cache to the ICache interface by forwarding indexing,
 * insertion, removal and enumeration straight to HttpRuntime.Cache, so every instance shares the
 * same entries.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.Collections;
using System.Linq.Expressions;

namespace PRIVITIA.Welfare.Common.Web
{
    public class CacheWrap : ICache, IEnumerable
    {
        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return HttpRuntime.Cache.GetEnumerator();
        }

        #endregion

        #region ICache Members

        public object this[string parameterName]
        {
            get
            {
                return HttpRuntime.Cache[parameterName];
            }
            set
            {
                HttpRuntime.Cache[parameterName] = value;
            }
        }

        public void Insert(string key, object value, CacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallback)
        {
            // Passes every expiration, priority and callback argument through unchanged, so the
            // caller chooses between absolute and sliding expiration.
            HttpRuntime.Cache.Insert(key, value, dependencies, absoluteExpiration, slidingExpiration, priority, onRemoveCallback);
        }

        public object Remove(string key)
        {
            // Returns the removed item, or null when the key was not cached.
            return HttpRuntime.Cache.Remove(key);
        }

        #endregion
    }
}
