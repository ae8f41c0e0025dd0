/*
 * Serializes command objects into memcached-style text-protocol request lines, each ending in
 * CRLF, and writes them to a stream. Write picks the format by testing the runtime type in a fixed
 * order, and sends storage and LRU crawler commands to their own helpers. Storage commands also
 * carry a data block after the header line. Types outside these lists raise ArgumentException, and
 * one shared helper adds the optional noreply suffix.
 */
using PRIVITIA.Welfare.Common.MemoryCache.Command;
using System;
using System.IO;
using System.Linq;

namespace PRIVITIA.Welfare.Common.MemoryCache.Protocol
{
    public class TextCommandWriter : ICommandWriter
    {
        public void Write(Stream stream, CommandBase command)
        {
            // Storage commands are checked first because their header is followed by the payload
            // and a CRLF, which the other commands lack.
            if (command is StorageCommandBase)
            {
                WriteStorageComand(stream, (StorageCommandBase)command);
                return;
            }

            // Crawler commands share the lru_crawler prefix and get their own dispatcher.
            if (command is LruCrawlerCommandBase)
            {
                WriteLruCrawlerCommand(stream, (LruCrawlerCommandBase)command);
                return;
            }

            // Set by one branch below; every branch builds a complete line, including its CRLF.
            string text;
            if (command is GetCommand)
            {
                // Keys are joined with single spaces: keys a and b give 'get a b\r\n'.
                text = string.Format("get {0}\r\n", string.Join(" ", ((GetCommand)command).Keys));
            }
            else if (command is GetsCommand)
            {
                text = string.Format("gets {0}\r\n", string.Join(" ", ((GetsCommand)command).Keys));
            }
            else if (command is PopCommand)
            {
                // Pop and bramezo_peek use the same key-list layout as get and gets.
                text = string.Format("pop {0}\r\n", string.Join(" ", ((PopCommand)command).Keys));
            }
            else if (command is BramezoPeekCommand)
            {
                text = string.Format("bramezo_peek {0}\r\n", string.Join(" ", ((BramezoPeekCommand)command).Keys));
            }
            else if (command is DeleteCommand)
            {
                DeleteCommand deleteCommand = (DeleteCommand)command;
                // Example: key foo with NoReply gives 'delete foo noreply\r\n'.
                text = string.Format("delete {0}{1}\r\n", deleteCommand.Key, NoReplyArg(deleteCommand.NoReply));
            }
            else if (command is DecrCommand)
            {
                DecrCommand decrCommand = (DecrCommand)command;
                // The value follows the key: key n with value 3 gives 'decr n 3\r\n'.
                text = string.Format("decr {0} {1}{2}\r\n", decrCommand.Key, decrCommand.Value, NoReplyArg(decrCommand.NoReply));
            }
            else if (command is FlushAllCommand)
            {
                FlushAllCommand flushAllCommand = (FlushAllCommand)command;
                // Delay is always written, so the default 0 gives 'flush_all 0\r\n'.
                text = string.Format("flush_all {0}{1}\r\n", flushAllCommand.Delay, NoReplyArg(flushAllCommand.NoReply));
            }
            else if (command is IncrCommand)
            {
                IncrCommand incrCommand = (IncrCommand)command;
                text = string.Format("incr {0} {1}{2}\r\n", incrCommand.Key, incrCommand.Value, NoReplyArg(incrCommand.NoReply));
            }
            else if (command is QuitCommand)
            {
                text = "quit\r\n";
            }
            else if (command is SlabsAutomoveCommand)
            {
                SlabsAutomoveCommand slabsAutomoveCommand = (SlabsAutomoveCommand)command;
                // Mode is written as-is, e.g. 'slabs automove 1\r\n'.
                text = string.Format("slabs automove {0}\r\n", slabsAutomoveCommand.Mode);
            }
            else if (command is SlabsReassignCommand)
            {
                SlabsReassignCommand slabsReassignCommand = (SlabsReassignCommand)command;
                text = string.Format("slabs reassign {0} {1}\r\n", slabsReassignCommand.SourceClass, slabsReassignCommand.DestClass);
            }
            else if (command is StatsCommand)
            {
                StatsCommand statsCommand = (StatsCommand)command;
                // The space is added only with an argument: null gives 'stats\r\n', and 'items'
                // gives 'stats items\r\n'.
                text = string.Format("stats{0}{1}\r\n", (statsCommand.Argument != null) ? " " : string.Empty, statsCommand.Argument ?? string.Empty);
            }
            else if (command is TouchCommand)
            {
                TouchCommand touchCommand = (TouchCommand)command;
                // Touch gets no noreply suffix, even when NoReply is set.
                text = string.Format("touch {0} {1}\r\n", touchCommand.Key, touchCommand.ExpTime);
            }
            else if (command is VersionCommand)
            {
                text = "version\r\n";
            }
            else if (command is VerbosityCommand)
            {
                VerbosityCommand verbosityCommand = (VerbosityCommand)command;
                // Takes a level and an optional noreply: level 1 gives 'verbosity 1\r\n'.
                text = string.Format("verbosity {0}{1}\r\n", verbosityCommand.Level, NoReplyArg(verbosityCommand.NoReply));
            }
            else if (command is BramezoListCollectionCommand)
            {
                BramezoListCollectionCommand bramezoListCollectionCommand = (BramezoListCollectionCommand)command;
                text = string.Format("bramezo_list_collection {0}\r\n", bramezoListCollectionCommand.Collection);
            }
            else if (command is BramezoGetAllKeysCommand)
            {
                text = "bramezo_getallkeys\r\n";
            }
            else
            {
                // Reached for any CommandBase type not listed above; the message uses the
                // command's ToString.
                throw new ArgumentException(string.Format("unsupported command {0}", command));
            }
            StreamUtil.Write(stream, text, null);
        }

        /// <summary>
        /// Builds the header line for a storage command, then writes it, the raw payload and a
        /// trailing CRLF. The byte count in the header is Data.Length, so the receiver reads
        /// exactly the bytes that follow.
        /// </summary>
        private static void WriteStorageComand(Stream stream, StorageCommandBase command)
        {
            string text;
            // The chain takes the first match, so this type is tested ahead of the plain storage
            // commands.
            if (command is BramezoSyncAddCommand)
            {
                BramezoSyncAddCommand bramezoSyncAddCommand = command as BramezoSyncAddCommand;
                // The round-trip 'o' format writes the full timestamp in a fixed layout.
                string touched = bramezoSyncAddCommand.Touched.ToString("o", CultureInfo);
                // Layout: key, flags, expiry, touched timestamp, byte count, then the optional
                // noreply.
                text = string.Format("bramezo_syncadd {0} {1} {2} {3} {4}{5}\r\n", new object[]
                {
                    command.Key,
                    bramezoSyncAddCommand.Flags,
                    bramezoSyncAddCommand.ExpTime,
                    touched,
                    bramezoSyncAddCommand.Data.Length,
                    NoReplyArg(bramezoSyncAddCommand.NoReply)
                });
            }
            else if (command is AddCommand)
            {
                text = string.Format("add {0} {1} {2} {3}{4}\r\n", new object[]
                {
                    command.Key,
                    command.Flags,
                    command.ExpTime,
                    command.Data.Length,
                    NoReplyArg(command.NoReply)
                });
            }
            else if (command is AppendCommand)
            {
                // Flags and expiry are sent as literal zeros; e.g. 4 bytes for key k give 'append
                // k 0 0 4\r\n'.
                text = string.Format("append {0} 0 0 {1}{2}\r\n", command.Key, command.Data.Length, NoReplyArg(command.NoReply));
            }
            else if (command is CasCommand)
            {
                // The CAS token comes after the byte count, e.g. 'cas k 0 0 3 42\r\n'.
                text = string.Format("cas {0} {1} {2} {3} {4}{5}\r\n", new object[]
                {
                    command.Key,
                    command.Flags,
                    command.ExpTime,
                    command.Data.Length,
                    command.CasUnique,
                    NoReplyArg(command.NoReply)
                });
            }
            else if (command is PrependCommand)
            {
                // Uses the same fixed zeros as append.
                text = string.Format("prepend {0} 0 0 {1}{2}\r\n", command.Key, command.Data.Length, NoReplyArg(command.NoReply));
            }
            else if (command is ReplaceCommand)
            {
                text = string.Format("replace {0} {1} {2} {3}{4}\r\n", new object[]
                {
                    command.Key,
                    command.Flags,
                    command.ExpTime,
                    command.Data.Length,
                    NoReplyArg(command.NoReply)
                });
            }
            else if (command is SetCommand)
            {
                text = string.Format("set {0} {1} {2} {3}{4}\r\n", new object[]
                {
                    command.Key,
                    command.Flags,
                    command.ExpTime,
                    command.Data.Length,
                    NoReplyArg(command.NoReply)
                });
            }
            else
            {
                // Last candidate; any other storage type is rejected before anything is written.
                if (!(command is BramezoSetManyCommand))
                {
                    throw new ArgumentException(string.Format("unsupported command {0}", command));
                }
                BramezoSetManyCommand bramezoSetManyCommand = (BramezoSetManyCommand)command;
                // There is no single key: flags, expiry and total payload length come first, then
                // key and byte-count pairs. E.g. flags 0, expiry 60, 5 bytes, a with 3 and b with
                // 2 gives 'bramezo_setmany 0 60 5 a 3 b 2\r\n'.
                text = string.Format("bramezo_setmany {0} {1} {2} {3}{4}\r\n", new object[]
                {
                    command.Flags,
                    command.ExpTime,
                    bramezoSetManyCommand.Data.Length,
                    string.Join(" ", from kv in bramezoSetManyCommand.KeyBytes
                    select string.Format("{0} {1}", kv.Key, kv.Value)),
                    NoReplyArg(command.NoReply)
                });
            }
            StreamUtil.Write(stream, text, null);
            // The payload follows the header directly, and bytes 13 and 10 then close the data
            // block.
            stream.Write(command.Data, 0, command.Data.Length);
            stream.Write(new byte[]
            {
                13,
                10
            }, 0, 2);
        }

        /// <summary>
        /// Same dispatch for crawler commands, which carry no payload.
        /// </summary>
        private void WriteLruCrawlerCommand(Stream stream, LruCrawlerCommandBase command)
        {
            string text;
            if (command is LruCrawlerCrawlCommand)
            {
                LruCrawlerCrawlCommand lruCrawlerCrawlCommand = (LruCrawlerCrawlCommand)command;
                // Class ids are space-separated: 1 and 3 give 'lru_crawler crawl 1 3\r\n'.
                text = string.Format("lru_crawler crawl {0}\r\n", string.Join(" ", lruCrawlerCrawlCommand.ClassIds));
            }
            else if (command is LruCrawlerDisableCommand)
            {
                text = "lru_crawler disable\r\n";
            }
            else if (command is LruCrawlerEnableCommand)
            {
                text = "lru_crawler enable\r\n";
            }
            else if (command is LruCrawlerSleepCommand)
            {
                LruCrawlerSleepCommand lruCrawlerSleepCommand = (LruCrawlerSleepCommand)command;
                text = string.Format("lru_crawler sleep {0}\r\n", lruCrawlerSleepCommand.Microseconds);
            }
            else
            {
                // Any other type derived from LruCrawlerCommandBase is rejected.
                if (!(command is LruCrawlerToCrawlCommand))
                {
                    throw new ArgumentException(string.Format("unsupported command {0}", command));
                }
                LruCrawlerToCrawlCommand lruCrawlerToCrawlCommand = (LruCrawlerToCrawlCommand)command;
                text = string.Format("lru_crawler tocrawl {0}\r\n", lruCrawlerToCrawlCommand.MaxItems);
            }
            StreamUtil.Write(stream, text, null);
        }

        /// <summary>
        /// The leading space lets callers append the result right after the last argument with no
        /// separator logic.
        /// </summary>
        private static string NoReplyArg(bool noReply)
        {
            if (!noReply)
            {
                return "";
            }
            return " noreply";
        }

        /// <summary>
        /// Shared en-GB culture, used only for the syncadd timestamp.
        /// </summary>
        private static readonly System.Globalization.CultureInfo CultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
    }
}
