/*
 * Event data for setting an entry (key, bytes, flags, expiration) and for removing one, with an
 * Expired flag.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public class SyncSetEventArgs : EventArgs
    {
        public string Key { get; set; }
        public byte[] Data { get; set; }
        public int Flags { get; set; }
        public int ExpTime { get; set; }
    }

    public class SyncRemoveEventArgs : EventArgs
    {
        public string Key { get; set; }
        public bool Expired { get; set; }
    }
}
