/*
 * A cache of objects by key with sliding expiration. Get with a token and the token-taking Set give
 * optimistic concurrency: the write succeeds only while the entry still holds the token that was read.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common
{
    public interface ICache2
    {
        TimeSpan DefaultExpiration { get; }

        object Get(string key);
        object Get(string key, out object token);

        void Set(string key, object value, TimeSpan slidingExpiration);
        void Set(IEnumerable<KeyValuePair<string, object>> values, TimeSpan slidingExpiration);
        bool Set(string key, object value, TimeSpan slidingExpiration, object token);

        /// <summary>
        /// Adds the value unless the key is in the cache; returns whether it was added
        /// </summary>
        bool Add(string key, object value, TimeSpan slidingExpiration);

        /// <summary>
        /// Removes the key and returns the value it held (null when none)
        /// </summary>
        object Pop(string key);

        void Delete(string key);
    }
}
