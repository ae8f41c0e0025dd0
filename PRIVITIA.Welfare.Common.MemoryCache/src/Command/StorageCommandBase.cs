/*
 * Holds the fields parsed for a single-key store command. Subclasses reject a request when Data
 * does not hold exactly Bytes bytes. ToString gives a shared format and reports a null Data as -1
 * bytes.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public abstract class StorageCommandBase : CommandBase
    {
        public string Key { get; set; }
        public int Flags { get; set; }
        public int ExpTime { get; set; }
        public int Bytes { get; set; }
        public long CasUnique { get; set; }
        public byte[] Data { get; set; }

        protected StorageCommandBase(ICacheContext cacheContext)
            : base(cacheContext)
        {
        }

        protected string ToString(string command)
        {
            return $"[{command}(Key={Key}, Flags={Flags}, ExpTime={ExpTime}, Bytes={Bytes}, CasUnique={CasUnique}, Data=[{Data?.Length ?? -1} bytes])]";
        }
    }
}
