/*
 * Reads one command per call: a line up to '\n', capped by MaxLineLength, is parsed by
 * TextCommandParser. For storage commands the data block that follows is also read, leaving the
 * stream at the next command line.
 */
using System.IO;
using PRIVITIA.Welfare.Common.MemoryCache.Command;

namespace PRIVITIA.Welfare.Common.MemoryCache.Protocol
{
    public class TextCommandReader : ICommandReader
    {
        readonly ICacheContext _cacheContext;

        public TextCommandReader(ICacheContext cacheContext)
        {
            _cacheContext = cacheContext;
        }

        public ICommand ReadCommand(Stream stream)
        {
            // A line over MaxLineLength bytes makes ReadUntil throw LimitException, which
            // propagates. null means the stream ended before any byte arrived.
            var line = StreamUtil.ReadUntil(stream, '\n', maxLength: _cacheContext.Configuration.MaxLineLength);
            if (line == null)
            {
                return null;
            }

            var command = TextCommandParser.Parse(_cacheContext, line);
            var storageCommand = command as StorageCommandBase;
            if (storageCommand != null)
            {
                ReadStorageCommand(stream, storageCommand);
            }

            return command;
        }

        private void ReadStorageCommand(Stream stream, StorageCommandBase command)
        {
            if (command.Bytes < 0)
            {
                throw new ProtocolException(string.Format("{0} invalid data length {1}", command, command.Bytes));
            }
            // An oversized payload is read and discarded, with Data left empty, so the CR LF check
            // and the next command still start at the right place.
            if (command.Bytes > _cacheContext.Configuration.ItemMaxSizeBytes)
            {
                command.Data = new byte[0];
                var remaining = command.Bytes;
                stream.Skip(ref remaining);
            }
            else
            {
                command.Data = new byte[command.Bytes];
                stream.ReadAll(command.Data);
            }
            ReadDataEnd(stream, command);
        }

        private static void ReadDataEnd(Stream stream, ICommand command)
        {
            var lineEnd = new byte[2];
            stream.ReadAll(lineEnd);
            // The data block must be followed by exactly CR LF, the bytes 13 and 10.
            if (lineEnd[0] != 13 || lineEnd[1] != 10)
            {
                throw new ProtocolException(string.Format("{0} data section not properly terminated, expected 1310 got {1}{2}",
                    command, lineEnd[0], lineEnd[1]));
            }
        }
    }
}
