/*
 * Reads the next command from a stream and returns it as an ICommand.
 */
using PRIVITIA.Welfare.Common.MemoryCache.Command;
using System.IO;

namespace PRIVITIA.Welfare.Common.MemoryCache.Protocol
{
    public interface ICommandReader
    {
        ICommand ReadCommand(Stream stream);
    }
}
