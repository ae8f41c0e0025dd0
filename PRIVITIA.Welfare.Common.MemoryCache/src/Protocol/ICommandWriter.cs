/*
 * Writes a CommandBase to a given stream and returns nothing to the caller.
 */
using PRIVITIA.Welfare.Common.MemoryCache.Command;
using System.IO;

namespace PRIVITIA.Welfare.Common.MemoryCache.Protocol
{
    public interface ICommandWriter
    {
        void Write(Stream stream, CommandBase command);
    }
}
