/*
 * Provides one process-wide instance that wraps an ApplicationCache, with a 20-minute default
 * lifetime for entries.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;


namespace PRIVITIA.Welfare.Common.Web
{
    public sealed class ModuleCache
    {
        #region Variables
        /// <summary>
        /// Belongs to the single instance, so all callers share one cache.
        /// </summary>
        private readonly ApplicationCache m_tokenCache = new ApplicationCache();

	    #endregion

        #region Constructor
        private ModuleCache()
        {
        }	   
		#endregion

		#region Methods

        public static ModuleCache Instance
        {
            get
            {
                // Double-checked locking on the volatile field creates exactly one instance even
                // under concurrent first calls.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new ModuleCache();
                        }
                    }
                }
                return instance;
            }
        }


        public void RemoveFromCache(string key)
        {
            m_tokenCache.Remove(key);
        }

        public void AddToCache(string key, object value, DateTime absoluteExpiration)
        {
            this.m_tokenCache.Add(key, value, absoluteExpiration);
        }

        public void AddToCache(string key, object value)
        {
            // The expiry is measured from local DateTime.Now. For example, an entry added at 10:00
            // expires at 10:20.
            this.m_tokenCache.Add(key, value, DateTime.Now.AddMinutes(20));
        }

        public bool TryGetCacheValue(string key, ref object value)
        {
            // A missing key and a stored null look the same, so both return false.
            value = m_tokenCache[key];
            if (value != null) { return true; }
            return false;
        }
        #endregion

        #region Variables
        private static volatile ModuleCache instance = null;
        private static object syncRoot = new object();
        #endregion
	}
}
