using System;
using System.Collections.Generic;
using System.Web.Caching;
using System.Web;
using System.Collections;

namespace PRIVITIA.Welfare.Common.Web
{
    /// <summary>
    /// The Application Level Cache.  This is a wrapper to allow easy consumption of the cache, and a simple path for moving
    /// away from HTTP storage in the future
    /// </summary>
    public class ApplicationCache : IEnumerable
    {
        
        internal ApplicationCache()
        {
                   
        }

        public void Add(string key, object value)
        {
            HttpRuntime.Cache.Insert(key, value);
        }

        public void Add(string key, object value, TimeSpan slidingExpiration)
        {
            HttpRuntime.Cache.Insert(key, value, null, Cache.NoAbsoluteExpiration, slidingExpiration);
        }

        public void Add(string key, object value, DateTime absoluteExpiration)
        {
            HttpRuntime.Cache.Insert(key, value, null, absoluteExpiration, Cache.NoSlidingExpiration);
        }

        public object this[string key]
        {
            get
            {
                return HttpRuntime.Cache[key];
            }
            set
            {
                HttpRuntime.Cache[key] = value;
            }
        }

        public void Remove(string key)
        {
            HttpRuntime.Cache.Remove(key);
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return HttpRuntime.Cache.GetEnumerator();
        }

        #endregion
    }
}
