/*
 * Contracts for the cache classes: ICache is the untyped base with indexer, insert and remove,
 * ILocalCache adds typed peek, pop and push overloads with token and expiry variants, and
 * IGlobalCache requires only peek and absolute-expiry push.
 */
using System;

namespace WE.Cache {
    public interface ICache {
        object this[string key] { get; set; }
        void Insert(string key, object value, TimeSpan slidingExpiration);
        object Remove(string key);
    }

    public interface ILocalCache<T>: ICache
    {
        T Peek(string key);
        T Peek(string key, out object token);
        T Pop(string key);
        void Push(string key, T item);
        void Push(string key, T value, TimeSpan slidingExpiration);
        bool Push(string key, T value, TimeSpan slidingExpiration, object token);
        void Push(string key, T value, DateTime absoluteExpiration);
    }

    public interface IGlobalCache<T>
    {
        T Peek(string key);
        void Push(string key, T value, DateTime absoluteExpiration);
    }
}
