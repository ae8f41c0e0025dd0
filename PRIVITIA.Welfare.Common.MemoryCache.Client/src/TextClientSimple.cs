/*
 * Carries out each client call by building one command object, sending it through the base class's
 * ExecuteCommand with its key, and reading the Result's Status line or its Objects. Reads share
 * GetOne and single writes share Store. The object methods turn values into bytes with the base
 * serializer and reuse the byte[] methods, so both kinds take the same protocol path. Reads of
 * many keys send one command per key, while a Set of many items packs every value into one setmany
 * command sent with the first key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common.MemoryCache.Command;
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;
using PRIVITIA.Welfare.Common.MemoryCache.Protocol;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
    /// <summary>
    /// Cache client speaking the text protocol to the cache service. Commands are written with
    /// TextCommandWriter and answered through TextResultReader; the -Object members serialize
    /// with BinaryFormatter (TextClientBase) and go through the byte[] members.
    /// </summary>
    public class TextClientSimple : TextClientBase, ICacheClientSimple
    {
        /// <summary>
        /// Connects to the hosts the configuration names for this machine's roles, or localhost.
        /// </summary>
        public TextClientSimple(CacheConfiguration cacheConfiguration)
            : base(new TcpConnectionManager(cacheConfiguration, true), true, new TextCommandWriter(), new TextResultReader(cacheConfiguration))
        {
        }

        /// <summary>
        /// Uses the given connection manager; the caller keeps ownership of it.
        /// </summary>
        public TextClientSimple(CacheConfiguration cacheConfiguration, IConnectionManager connectionManager)
            : base(connectionManager, false, new TextCommandWriter(), new TextResultReader(cacheConfiguration))
        {
        }

        /// <summary>
        /// Server version, or -1 if not connected
        /// </summary>
        public int Version
        {
            // Succeeds only if the status is StatusVersion, a space and an integer; for example,
            // StatusVersion followed by " 3" gives 3. A null or differently shaped status gives
            // -1, as does a MemoryCacheException.
            get
            {
                try
                {
                    var status = ExecuteCommand(new VersionCommand(null)).Status ?? "";
                    int version;
                    return status.StartsWith(Constants.StatusVersion + " ") && int.TryParse(status.Substring(Constants.StatusVersion.Length + 1), out version) ? version : -1;
                }
                catch (MemoryCacheException)
                {
                    return -1;
                }
            }
        }

        public byte[] Get(string key)
        {
            return GetOne(new GetCommand(null), key, out _);
        }

        public IEnumerable<byte[]> Get(IEnumerable<string> keys)
        {
            // Sends one request per key and drops misses, so the list can be shorter than keys and
            // its positions need not match them.
            return keys.Select(Get).Where(data => data != null).ToList();
        }

        public byte[] Gets(string key, out long cas)
        {
            return GetOne(new GetsCommand(null), key, out cas);
        }

        public byte[] Peek(string key)
        {
            return GetOne(new BramezoPeekCommand(null), key, out _);
        }

        public IEnumerable<byte[]> Peek(IEnumerable<string> keys)
        {
            // Unlike Get, misses stay in the list as null entries, so each position matches its
            // key.
            return keys.Select(Peek).ToList();
        }

        public byte[] Pop(string key)
        {
            return GetOne(new PopCommand(null), key, out _);
        }

        public bool Add(string key, byte[] data, int timeoutS = 0)
        {
            // Any status other than stored, such as a key that already exists, comes back as false
            // rather than as an exception.
            return Store(new AddCommand(null), key, data, timeoutS) == Constants.StatusStored;
        }

        public void Set(string key, byte[] data, int timeoutS = 0)
        {
            var status = Store(new SetCommand(null), key, data, timeoutS);
            if (status != Constants.StatusStored)
            {
                throw new MemoryCacheException(string.Format("set {0} failed: {1}", key, status));
            }
        }

        public void Set(IEnumerable<KeyValuePair<string, byte[]>> items, int timeoutS = 0)
        {
            // Enumerated once into a list because the items are read twice, for data and for
            // lengths. An empty list sends nothing.
            var list = items.ToList();
            if (list.Count == 0)
            {
                return;
            }
            // Values are joined into one Data block and each key's length is recorded in order.
            // For example, a with 3 bytes and b with 2 bytes give 5 bytes of Data and KeyBytes
            // (a,3),(b,2).
            var command = new BramezoSetManyCommand(null)
            {
                ExpTime = timeoutS,
                Data = list.SelectMany(kv => kv.Value).ToArray(),
                KeyBytes = list.Select(kv => new KeyValuePair<string, int>(kv.Key, kv.Value.Length)).ToList()
            };
            command.Bytes = command.Data.Length;
            // Sent with the first item's key; the status only has to start with the stored word,
            // not equal it.
            var status = ExecuteCommand(command, list[0].Key).Status ?? "";
            if (!status.StartsWith(Constants.StatusStored))
            {
                throw new MemoryCacheException(string.Format("setmany failed: {0}", status));
            }
        }

        public bool Cas(string key, byte[] data, long cas, int timeoutS = 0)
        {
            // CasUnique carries the number an earlier Gets returned for this key.
            return Store(new CasCommand(null) { CasUnique = cas }, key, data, timeoutS) == Constants.StatusStored;
        }

        public void Delete(string key)
        {
            // The status is not read, so deleting a missing key returns quietly.
            ExecuteCommand(new DeleteCommand(null) { Key = key }, key);
        }

        public bool Touch(string key, int timeoutS)
        {
            // True only on the touched status, so a missing key gives false.
            return ExecuteCommand(new TouchCommand(null) { Key = key, ExpTime = timeoutS }, key).Status == Constants.StatusTouched;
        }

        public ulong GetNumber(string key)
        {
            var data = Get(key);
            // Counters are stored as invariant decimal text in UTF-8, for example 42 as the two
            // bytes of "42". A missing key reads as 0.
            return data == null ? 0 : ulong.Parse(new UTF8Encoding().GetString(data), CultureInfo.InvariantCulture);
        }

        public void SetNumber(string key, ulong value, int timeoutS = 0)
        {
            Set(key, new UTF8Encoding().GetBytes(value.ToString(CultureInfo.InvariantCulture)), timeoutS);
        }

        public ulong Increment(string key, ulong value)
        {
            // The new value comes back in the status line, which ParseNumber turns into the
            // result.
            return ParseNumber(ExecuteCommand(new IncrCommand(null) { Key = key, Value = value }, key));
        }

        public ulong Decrement(string key, ulong value)
        {
            return ParseNumber(ExecuteCommand(new DecrCommand(null) { Key = key, Value = value }, key));
        }

        public object GetObject(string key)
        {
            return DeserializeData(Get(key));
        }

        public IEnumerable<object> GetObject(IEnumerable<string> keys)
        {
            // Drops nulls, which covers both misses and objects stored as null, since those read
            // back as null.
            return keys.Select(GetObject).Where(obj => obj != null).ToList();
        }

        public object GetsObject(string key, out long cas)
        {
            return DeserializeData(Gets(key, out cas));
        }

        public object PeekObject(string key)
        {
            return DeserializeData(Peek(key));
        }

        public IEnumerable<object> PeekObject(IEnumerable<string> keys)
        {
            return keys.Select(PeekObject).ToList();
        }

        public object PopObject(string key)
        {
            return DeserializeData(Pop(key));
        }

        public bool AddObject(string key, object obj, int timeoutS = 0)
        {
            return Add(key, Serialize(obj), timeoutS);
        }

        public void SetObject(string key, object obj, int timeoutS = 0)
        {
            Set(key, Serialize(obj), timeoutS);
        }

        public void SetObjects(IEnumerable<KeyValuePair<string, object>> items, int timeoutS = 0)
        {
            // Serializes each value lazily inside the Select; the byte[] Set lists them once
            // before sending.
            Set(items.Select(kv => new KeyValuePair<string, byte[]>(kv.Key, Serialize(kv.Value))), timeoutS);
        }

        public bool CasObject(string key, object obj, long cas, int timeoutS = 0)
        {
            return Cas(key, Serialize(obj), cas, timeoutS);
        }

        public IEnumerable<string> ListCollection(string collection)
        {
            var result = ExecuteCommand(new BramezoListCollectionCommand(null) { Collection = collection }, collection);
            // Only the keys of the returned objects are kept; their data is dropped.
            return result.Objects.Select(o => o.Key).ToList();
        }

        public Result ExecuteCommand(CommandBase command, string key = null)
        {
            return ExecuteCommand(command, key, null, null, null);
        }

        /// <summary>
        /// A null object is stored as an empty value, which reads back as null.
        /// </summary>
        private static object DeserializeData(byte[] data)
        {
            return Deserialize(data == null || data.Length == 0 ? null : data);
        }

        private byte[] GetOne(GetCommandBase command, string key, out long cas)
        {
            command.Keys = new List<string> { key };
            // Only an object whose key equals the requested one counts. On a miss, cas is 0 and
            // null is returned.
            var obj = ExecuteCommand(command, key).Objects.FirstOrDefault(o => o.Key == key);
            cas = obj == null ? 0 : obj.Cas;
            return obj == null ? null : obj.Data;
        }

        /// <summary>
        /// Sends a storage command; null data is stored as an empty value. Returns the status line.
        /// </summary>
        private string Store(StorageCommandBase command, string key, byte[] data, int timeoutS)
        {
            command.Key = key;
            command.Data = data ?? new byte[0];
            // Bytes is derived from the data just assigned, so the two always agree for commands
            // sent here.
            command.Bytes = command.Data.Length;
            command.ExpTime = timeoutS;
            return ExecuteCommand(command, key).Status;
        }

        /// <summary>
        /// incr/decr answer the new value, or NOT_FOUND (0, as the in-memory client gives).
        /// </summary>
        private static ulong ParseNumber(Result result)
        {
            ulong value;
            // NumberStyles.None accepts digits only, so a status with spaces or a sign falls
            // through to the NOT_FOUND test and otherwise to an exception carrying the status
            // text.
            if (ulong.TryParse(result.Status, NumberStyles.None, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            if (result.Status == Constants.StatusNotFound)
            {
                return 0;
            }
            throw new MemoryCacheException(result.Status);
        }
    }
}
