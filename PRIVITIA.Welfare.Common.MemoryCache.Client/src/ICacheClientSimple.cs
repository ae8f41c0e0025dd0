/*
 * Declares what a cache client offers over string keys: byte[] values read and written, counters,
 * the same reads and writes for objects that the client turns into bytes, listing a collection's
 * keys, and sending any command directly. Gets and Cas form a pair, the cas number handed out by
 * Gets being passed back to Cas and CasObject. Store methods take timeoutS in seconds, 0 by
 * default, and Touch takes a new one for an existing key.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.MemoryCache.Command;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  /// <summary>
  /// A cache client: byte[] values, and -Object values serialized by the client.
  /// </summary>
  public interface ICacheClientSimple
  {
    int Version { get; }

    byte[] Get(string key);
    IEnumerable<byte[]> Get(IEnumerable<string> keys);
    byte[] Gets(string key, out long cas);
    byte[] Peek(string key);
    IEnumerable<byte[]> Peek(IEnumerable<string> keys);
    byte[] Pop(string key);
    bool Add(string key, byte[] data, int timeoutS = 0);
    void Set(string key, byte[] data, int timeoutS = 0);
    void Set(IEnumerable<KeyValuePair<string, byte[]>> items, int timeoutS = 0);
    bool Cas(string key, byte[] data, long cas, int timeoutS = 0);
    void Delete(string key);
    bool Touch(string key, int timeoutS);

    ulong GetNumber(string key);
    void SetNumber(string key, ulong value, int timeoutS = 0);
    ulong Increment(string key, ulong value);
    ulong Decrement(string key, ulong value);

    object GetObject(string key);
    IEnumerable<object> GetObject(IEnumerable<string> keys);
    object GetsObject(string key, out long cas);
    object PeekObject(string key);
    IEnumerable<object> PeekObject(IEnumerable<string> keys);
    object PopObject(string key);
    bool AddObject(string key, object obj, int timeoutS = 0);
    void SetObject(string key, object obj, int timeoutS = 0);
    void SetObjects(IEnumerable<KeyValuePair<string, object>> items, int timeoutS = 0);
    bool CasObject(string key, object obj, long cas, int timeoutS = 0);

    IEnumerable<string> ListCollection(string collection);

    Result ExecuteCommand(CommandBase command, string key = null);
  }
}
