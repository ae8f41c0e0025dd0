/*
 * Keeps cache entries in a dictionary in process memory and copies a cache client's operations on
 * them. The public byte[] methods and the -Object methods all lead into private Raw* helpers that
 * take object data, so one store holds either byte arrays or, when serialization is off, the
 * caller's own objects. With serialization on, the -Object methods turn objects into bytes with
 * BinaryFormatter and then go through the byte[] methods. Each entry carries a CAS value that
 * stays 0 until Gets assigns one, and every write replaces the entry, so its CAS goes back to 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using PRIVITIA.Welfare.Common.MemoryCache.Command;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
    /// <summary>
    /// An in-memory cache client (not thread-safe!).
    /// </summary>
    /// <remarks>
    /// This client is for testing purposes only and not thread-safe.
    /// This client simulates the real <see cref="MemoryClient" /> and does not
    /// connect to any server, and all operations are performed in memory.
    /// The constructor takes an optional <c>bool</c> that determines
    /// whether to serialize or not. <c>true</c> means serialize (will throw
    /// an exception if the object is not serializable). The serialization
    /// is done using <see cref="BinaryFormatter" />. <c>false</c> means
    /// that no serialization will be used and the -Object functions will
    /// work directly on the object (not the serialized copy), which may
    /// cause side-effects. The Non-Object functions work always on byte[].
    ///
    /// If not sure about serializing or not, it is recommended to specify
    /// <c>true</c>, because then the behavior when the client is used with
    /// MemoryClient (which always serializes, regardless if the given data
    /// is a byte[] or an object) will be the closest to this client, and
    /// code using this class is most likely mirroring code using an actual
    /// MemoryClient.
    /// </remarks>
    public class MemoryClientSimple : ICacheClientSimple, IDisposable
    {
        /// <summary>
        /// Holds one cache entry: the stored value and its CAS token, where a CAS of 0 means none
        /// has been handed out yet.
        /// </summary>
        private class MemoryCacheObject
        {
            public object Data { get; set; }
            public long Cas { get; set; }
        }

        /// <summary>
        /// Maps keys to entries and is also the object every method locks on; Monitor locks are
        /// re-entrant, so methods that call others (Pop calling Get, Increment calling GetNumber
        /// and SetNumber) can take the lock again while holding it.
        /// </summary>
        private readonly Dictionary<string, MemoryCacheObject> _cache;
        /// <summary>
        /// Fixed at construction; decides whether the -Object methods store serialized bytes or the
        /// object reference itself.
        /// </summary>
        private readonly bool _serialize;

        /// <summary>
        /// Create a memory client.
        /// </summary>
        /// <param name="serialize"><c>true</c> if serialization is performed</param>
        public MemoryClientSimple(bool serialize = true)
        {
            _cache = new Dictionary<string, MemoryCacheObject>();
            _serialize = serialize;
        }

        /// <summary>
        /// Server version, or -1 if not connected
        /// </summary>
        public int Version => 1;

        /// <summary>
        /// Get the data for the specified key.
        /// </summary>
        /// <param name="key">The key to get the data.</param>
        /// <returns>The data or null if not found.</returns>
        public byte[] Get(string key)
        {
            // Casts the stored value to byte[]; a missing key yields null, which casts to null.
            return (byte[]) RawGet(key);
        }

        /// <summary>
        /// Get the data for the specified keys.
        /// </summary>
        /// <returns>All the values available.</returns>
        public IEnumerable<byte[]> Get(IEnumerable<string> keys)
        {
            // Missing keys are dropped rather than returned as null, so the result can be shorter
            // than keys and no longer lines up with it by position; the query is lazy, so each
            // lookup runs only when the result is enumerated.
            return keys.Select(Get).Where(data => data != null);
        }

        private object RawGet(string key)
        {
            lock (_cache)
            {
                // Returns the value, or null when the key is absent; a key stored with null data
                // also gives null, so the two cases look the same here.
                return _cache.ContainsKey(key)
                    ? _cache[key].Data
                    : null;
            }
        }

        /// <summary>
        /// Get the data and CAS for the specified key.
        /// </summary>
        /// <param name="key">The key to get the data.</param>
        /// <param name="cas">The CAS value or 0 if not found.</param>
        /// <returns>The data or null if not found.</returns>
        public byte[] Gets(string key, out long cas)
        {
            // Same cast as Get; cas comes from RawGets, which may generate the token on this very
            // call.
            return (byte[]) RawGets(key, out cas);
        }

        /// <summary>
        /// Get the data for the specified key, without incrementing the id number
        /// for subsequent <c>Store</c> operations.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The data, or <c>null</c> if key not found.</returns>
        public byte[] Peek(string key)
        {
            // Identical to Get here, because this client keeps no id counter to leave untouched.
            return (byte[]) RawGet(key);
        }

        /// <summary>
        /// Get the data for the specified keys, without incrementing the id number
        /// for subsequent <c>Store</c> operations.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <returns>The data for the keys (those not found will be <c>null</c>).</returns>
        public IEnumerable<byte[]> Peek(IEnumerable<string> keys)
        {
            // return arrray with all the keys (null returned on not found)
            return keys.Select(Peek);
        }

        private object RawGets(string key, out long cas)
        {
            // get the value
            lock (_cache)
            {
                // Fetches the whole entry rather than just its data, because its CAS may need to
                // be filled in below.
                var cacheObj = _cache.ContainsKey(key)
                    ? _cache[key]
                    : null;

                if (cacheObj == null)
                {
                    // A missing key reports CAS 0 along with null data.
                    cas = 0;
                    return null;
                }

                // Entries start with CAS 0 and get a token only when first read through Gets;
                // later Gets calls return that same token until a write replaces the entry.
                if (cacheObj.Cas == 0)
                {
                    var guid = Guid.NewGuid();
                    // The token is the first 8 bytes of a new GUID read as a long, which makes a
                    // repeat across entries and writes unlikely.
                    cacheObj.Cas = BitConverter.ToInt64(guid.ToByteArray(), 0);
                }

                cas = cacheObj.Cas;
                return cacheObj.Data;
            }
        }

        /// <summary>
        /// Get the data for the specified key and removes it from the server.
        /// </summary>
        /// <param name="key">The key to get the data.</param>
        /// <returns>The data or null if not found.</returns>
        public byte[] Pop(string key)
        {
            // Same byte[] cast as Get.
            return (byte[]) RawPop(key);
        }

        private object RawPop(string key)
        {
            // get the value
            lock (_cache)
            {
                // Reads through RawGet, which takes the same lock again; the nesting works because
                // the lock is re-entrant.
                var data = RawGet(key);

                // remove the entry
                _cache.Remove(key);

                // Removing an absent key does nothing, so popping a missing key returns null and
                // leaves the cache unchanged.
                return data;
            }
        }

        /// <summary>
        /// Add data. <c>Add</c> means "add new" (fails if an item with the
        /// same key already exists).
        /// </summary>
        /// <param name="key">Key to add.</param>
        /// <param name="data">Data to add.</param>
        /// <param name="timeoutS">The time after which the data should be removed.</param>
        /// <returns>
        /// <c>true</c> if added, <c>false</c> if an item with the same key
        /// already exists.
        /// </returns>
        public bool Add(string key, byte[] data, int timeoutS = 0)
        {
            return RawAdd(key, data, timeoutS);
        }

        private bool RawAdd(string key, object data, int timeoutS)
        {
            lock (_cache)
            {
                // An existing key, even one holding null data, makes Add fail and leaves that
                // entry as it was.
                if (_cache.ContainsKey(key))
                {
                    return false;
                }

                // The new entry starts with CAS 0.
                _cache[key] = new MemoryCacheObject {Data = data};

                return true;
            }
        }

        /// <summary>
        /// Set data. <c>Set</c> means "set always" (ok if other entries with the
        /// same key are overwritten, or if there was none).
        /// </summary>
        /// <param name="key">Key to store data under.</param>
        /// <param name="data">The value to store.</param>
        /// <param name="timeoutS">The time after which the data should be removed.</param>
        public void Set(string key, byte[] data, int timeoutS = 0)
        {
            RawSet(key, data, timeoutS);
        }

        private void RawSet(string key, object data, int timeoutS)
        {
            lock (_cache)
            {
                // Replaces any existing entry outright, so a CAS token handed out for the old
                // value is dropped and the next Gets creates a new one.
                _cache[key] = new MemoryCacheObject {Data = data};
            }
        }

        /// <summary>
        /// Set data. <c>Set</c> means "set always" (ok if other entries with the
        /// same key are overwritten, or if there was none).
        /// </summary>
        /// <param name="items">The keys and values to store.</param>
        /// <param name="timeoutS">The time after which the data should be removed.</param>
        public void Set(IEnumerable<KeyValuePair<string, byte[]>> items, int timeoutS = 0)
        {
            // Widens each byte[] to object so the shared RawSet overload can store it; Select is
            // lazy, so the conversion happens inside RawSet's loop.
            RawSet(items.Select(kv => new KeyValuePair<string, object>(kv.Key, kv.Value)), timeoutS);
        }

        private void RawSet(IEnumerable<KeyValuePair<string, object>> items, int timeoutS = 0)
        {
            lock (_cache)
            {
                // The whole sequence is enumerated while the lock is held; if enumeration throws
                // partway, the items already written stay stored.
                foreach (var kv in items)
                {
                    // Duplicate keys in items are allowed; the last one wins.
                    _cache[kv.Key] = new MemoryCacheObject {Data = kv.Value};
                }
            }
        }

        /// <summary>
        /// Store data only if the entry exists and its CAS value matches the given one.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="data">The data.</param>
        /// <param name="cas">The Unique cas.</param>
        /// <param name="timeoutS">The time after which the data should be removed.</param>
        /// <returns>The result.</returns>
        public bool Cas(string key, byte[] data, long cas, int timeoutS = 0)
        {
            return RawCas(key, data, cas, timeoutS);
        }

        private bool RawCas(string key, object data, long cas, int timeoutS)
        {
            lock (_cache)
            {
                // if entry is not there, return
                if (!_cache.ContainsKey(key))
                {
                    // A missing key fails; Cas never creates an entry.
                    return false;
                }

                // if cas different, return
                if (_cache[key].Cas != cas)
                {
                    // Example: Gets returns token T; a Set before this call resets the entry's CAS
                    // to 0, so Cas with T now fails.
                    return false;
                }

                // Success writes a fresh entry with CAS 0, so the token used here cannot be used
                // for a second Cas.
                _cache[key] = new MemoryCacheObject {Data = data};

                return true;
            }
        }

        /// <summary>
        /// Remove the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public void Delete(string key)
        {
            lock (_cache)
            {
                // Deleting an absent key does nothing.
                _cache.Remove(key);
            }
        }

        /// <summary>
        /// Touches a key with a new lifetime.
        /// </summary>
        /// <param name="key">The key to touch.</param>
        /// <param name="timeoutS">Lifetime in seconds.</param>
        /// <returns>true if key was found, otherwise false.</returns>
        public bool Touch(string key, int timeoutS)
        {
            lock (_cache)
            {
                // Only reports whether the key exists; the entry itself is not changed.
                if (!_cache.ContainsKey(key))
                {
                    return false;
                }

                // NOP

                return true;
            }
        }

        /// <summary>
        /// Get a number (decimal, positive, 64bit integer).
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The value (0 if key not found).</returns>
        public ulong GetNumber(string key)
        {
            lock (_cache)
            {
                // Reads the raw bytes through Get under the same re-entrant lock.
                var data = Get(key);

                if (data == null)
                {
                    // A missing key reads as 0, which cannot be told apart from a stored 0.
                    return 0;
                }

                var dataText = new UTF8Encoding().GetString(data);
                // Numbers are stored as UTF-8 decimal text, as SetNumber writes them; bytes that
                // don't parse as a ulong make ulong.Parse throw.
                return ulong.Parse(dataText);
            }
        }

        /// <summary>
        /// Set a number (decimal, positive, 64bit integer).
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="timeoutS">The time after which the data should be removed.</param>
        public void SetNumber(string key, ulong value, int timeoutS = 0)
        {
            lock (_cache)
            {
                // Example: 42 becomes the text "42" and then the two bytes of its UTF-8 form; the
                // invariant culture keeps the text free of culture-specific formatting.
                var valueText = value.ToString(CultureInfo.InvariantCulture);
                var data = new UTF8Encoding().GetBytes(valueText);
                // Goes through Set, so the entry is replaced and its CAS goes back to 0.
                Set(key, data, timeoutS);
            }
        }

        /// <summary>
        /// Increment the number associated with the specified key.
        /// (if the key is not found, returns 0).
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The amount to increment the value by</param>
        /// <returns>The incremented value.</returns>
        public ulong Increment(string key, ulong value)
        {
            lock (_cache)
            {
                if (!_cache.ContainsKey(key))
                {
                    // A missing key returns 0 and creates no entry, unlike SetNumber.
                    return 0;
                }

                var numberValue = GetNumber(key);
                // Example: a stored "5" and a value of 3 give 8, which is written back as "8" and
                // returned.
                var result = numberValue + value;
                // The timeout passed on is always 0, because Increment takes none.
                SetNumber(key, result, 0);
                return result;
            }
        }

        /// <summary>
        /// Decrement the number by the specified value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The amount to decrement the value by.</param>
        /// <returns>The decremented value.</returns>
        public ulong Decrement(string key, ulong value)
        {
            lock (_cache)
            {
                if (!_cache.ContainsKey(key))
                {
                    // Same missing-key rule as Increment.
                    return 0;
                }

                var numberValue = GetNumber(key);
                // Example: a stored "10" and a value of 4 give 6, written back as "6".
                var result = numberValue < value ? 0 : numberValue - value;
                SetNumber(key, result, 0);
                return result;
            }
        }

        /// <summary>
        /// Get the object for the specified key.
        /// </summary>
        /// <param name="key">The key to get the data.</param>
        /// <returns>The object or null if not found.</returns>
        public object GetObject(string key)
        {
            // Without serialization the stored object is returned as is, so changes the caller
            // makes to it show up in the cache.
            if (!_serialize)
            {
                return RawGet(key);
            }

            var data = Get(key);
            // Deserialize maps null, which is what a missing key gives, to null.
            return Deserialize(data);
        }

        /// <summary>
        /// Get the data for the specified keys.
        /// </summary>
        /// <returns>All the values available.</returns>
        public IEnumerable<object> GetObject(IEnumerable<string> keys)
        {
            // Drops missing keys like the byte[] Get overload, and is lazy in the same way.
            return keys.Select(GetObject).Where(data => data != null);
        }

        /// <summary>
        /// Get the data and CAS for the specified key.
        /// </summary>
        /// <param name="key">The key to get the data.</param>
        /// <param name="cas">The CAS value or 0 if not found.</param>
        /// <returns>The data or null if not found.</returns>
        public object GetsObject(string key, out long cas)
        {
            if (!_serialize)
            {
                // The unserialized path returns the stored reference, with the same CAS rules as
                // Gets.
                return RawGets(key, out cas);
            }

            var data = Gets(key, out cas);
            return Deserialize(data);
        }

        /// <summary>
        /// Get the object for the specified key, without incrementing the id number
        /// for subsequent <c>Store</c> operations.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The object, or <c>null</c> if key not found.</returns>
        public object PeekObject(string key)
        {
            // note: In-Memory client has no concept of id, so peeking is the same as getting
            return GetObject(key);
        }

        /// <summary>
        /// Get the object for the specified keys, without incrementing the id number
        /// for subsequent <c>Store</c> operations.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <returns>The objects for the keys (those not found will be <c>null</c>).</returns>
        public IEnumerable<object> PeekObject(IEnumerable<string> keys)
        {
            // note: In-Memory client has no concept of id, so peeking is the same as getting
            return keys.Select(PeekObject);
        }

        /// <summary>
        /// Get the data for the specified key and removes it from the server.
        /// </summary>
        /// <param name="key">The key to get the data.</param>
        /// <returns>The data or null if not found.</returns>
        public object PopObject(string key)
        {
            // get the value
            if (!_serialize)
            {
                return RawPop(key);
            }

            // Pop removes the entry before deserializing, so if Deserialize throws, the entry is
            // already gone.
            var data = Pop(key);
            return Deserialize(data);
        }

        /// <summary>
        /// Add object. <c>Add</c> means "add new" (fails if an item with the
        /// same key already exists).
        /// </summary>
        /// <param name="key">Key to add.</param>
        /// <param name="obj">Object to add.</param>
        /// <param name="timeoutS">The time after which the object should be removed.</param>
        /// <returns>
        /// <c>true</c> if added, <c>false</c> if an item with the same key
        /// already exists.
        /// </returns>
        public bool AddObject(string key, object obj, int timeoutS = 0)
        {
            if (!_serialize)
            {
                // Stores the caller's reference, so later changes to that object are visible
                // through the cache.
                return RawAdd(key, obj, timeoutS);
            }

            // Serializes even when the key exists and Add will fail, so a non-serializable object
            // throws before the existence check.
            var data = Serialize(obj);

            return Add(key, data, timeoutS);
        }

        /// <summary>
        /// Set object. <c>Set</c> means "set always" (ok if other entries with the
        /// same key are overwritten, or if there was none).
        /// </summary>
        /// <param name="key">Key to store the object under.</param>
        /// <param name="obj">The value to store.</param>
        /// <param name="timeoutS">The time after which the object should be removed.</param>
        public void SetObject(string key, object obj, int timeoutS = 0)
        {
            if (!_serialize)
            {
                RawSet(key, obj, timeoutS);
                return;
            }

            // A null obj serializes to null, so the entry holds null data and reads back like a
            // missing key.
            var data = Serialize(obj);
            Set(key, data, timeoutS);
        }

        /// <summary>
        /// Set objects. <c>Set</c> means "set always" (ok if other entries with the
        /// same key are overwritten, or if there was none).
        /// </summary>
        /// <param name="items">The keys and objects to store.</param>
        /// <param name="timeoutS">The time after which the object should be removed.</param>
        public void SetObjects(IEnumerable<KeyValuePair<string, object>> items, int timeoutS = 0)
        {
            if (!_serialize)
            {
                RawSet(items, timeoutS);
                return;
            }

            // Each value is serialized lazily as RawSet enumerates, inside its lock; a failure
            // midway leaves the earlier items stored.
            Set(items.Select(kv => new KeyValuePair<string, byte[]>(kv.Key, Serialize(kv.Value))), timeoutS);
        }

        /// <summary>
        /// Store object only if the entry exists and its CAS value matches the given one.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="obj">The object.</param>
        /// <param name="cas">The Unique cas.</param>
        /// <param name="timeoutS">The time after which the object should be removed.</param>
        /// <returns></returns>
        public bool CasObject(string key, object obj, long cas, int timeoutS = 0)
        {
            if (!_serialize)
            {
                // Compares the token against the entry and, on a match, stores the reference
                // itself.
                return RawCas(key, obj, cas, timeoutS);
            }

            // Serialization happens before the CAS check, so a non-serializable object throws even
            // if the token would not match.
            var data = Serialize(obj);

            return Cas(key, data, cas, timeoutS);
        }

        /// <summary>
        /// List all items in a collection
        /// </summary>
        /// <param name="collection">The collection name</param>
        /// <returns>List of items in the collection, or throw exception if no collection exists</returns>
        public IEnumerable<string> ListCollection(string collection)
        {
            // Always empty here, whatever the collection name.
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Execute a command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public Result ExecuteCommand(CommandBase command, string key = null)
        {
            // Commands are not handled by this client; every call throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // The client holds no unmanaged resources; the standard dispose pattern is kept so
            // subclasses can override Dispose(bool).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"><c>true</c> when called from <c>Dispose</c></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // nothing to dispose
            }
        }

        private static byte[] Serialize(object obj)
        {
            if (obj == null)
            {
                // null is passed through, not serialized.
                return null;
            }

            IFormatter formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                // BinaryFormatter throws for types not marked serializable.
                formatter.Serialize(stream, obj);
                // ToArray copies only the bytes written, not the stream's whole buffer.
                return stream.ToArray();
            }
        }

        private static object Deserialize(byte[] data)
        {
            if (data == null)
            {
                // Null data, which is also what a missing key yields, gives null.
                return null;
            }

            var formatter = new BinaryFormatter();
            var stream = new MemoryStream(data);
            // Builds a new object graph on each call, so every read returns its own copy.
            return formatter.Deserialize(stream);
        }
    }
}
