/*
 * Turns one text command line into an ICommand. Parse wraps ParseUnsafe, which splits the line on
 * spaces and dispatches on the first token to a family parser: retrieval, storage, LRU crawler,
 * slabs, other cache commands, and bramezo_ commands. Each parser builds its command from
 * positional tokens read through StringArrayUtil.Get, where a missing or unconvertible token
 * raises PartsException. Parse catches that and returns an UnsupportedCommand, so malformed input
 * yields a command rather than an exception. Storage commands come back with Bytes set but no
 * Data; TextCommandReader reads the data block afterwards.
 */
using PRIVITIA.Welfare.Common.MemoryCache.Command;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.Common.MemoryCache.Protocol
{
    public static class TextCommandParser
    {
        /// <summary>
        /// Only PartsException is caught; the ArgumentException that Get raises for a negative
        /// index, and any other exception, reach the caller. The error text is prefixed to the
        /// untrimmed line, e.g. 'incr k' gives Command 'missing/invalid incr value: incr k' plus
        /// whatever line ending line still holds.
        /// </summary>
        public static ICommand Parse(ICacheContext cacheContext, string line)
        {
            try
            {
                return ParseUnsafe(cacheContext, line);
            }
            catch (PartsException e)
            {
                return new UnsupportedCommand(cacheContext)
                {
                    Command = string.Format("{0}: {1}", e.Message, line)
                };
            }
        }

        private static ICommand ParseUnsafe(ICacheContext cacheContext, string line)
        {
            // Trim strips the CR LF that the line reader keeps, and empty pieces are dropped so
            // runs of spaces act as one separator. Only the space character separates, so a tab
            // stays inside a token. E.g. 'get  a b\r\n' gives [get, a, b].
            var parts = line.Trim().Split(' ').Where(p => p.Length > 0).ToArray();
            // A blank line leaves parts empty, so this Get throws and Parse reports 'missing
            // command'. Matching is case-sensitive, so 'GET' falls to the default branch.
            switch (parts.Get<string>(0, "missing command"))
            {
                case "get":
                case "pop":
                case "gets":
                case "bramezo_peek":
                    return ParseGetCommand(cacheContext, parts);
                case "add":
                case "cas":
                case "set":
                case "append":
                case "prepend":
                case "replace":
                    return ParseStorageCommand(cacheContext, parts);
                case "lru_crawler":
                    return ParseLruCrawlerCommand(cacheContext, parts);
                case "slabs":
                    return ParseSlabsCommand(cacheContext, parts);
                case "decr":
                case "incr":
                case "quit":
                case "delete":
                case "version":
                case "stats":
                case "touch":
                case "flush_all":
                case "verbosity":
                    return ParseOtherCommand(cacheContext, parts);
                case "bramezo_setmany":
                case "bramezo_syncadd":
                case "bramezo_list_collection":
                case "bramezo_getallkeys":
                    return ParseBramezoCommand(cacheContext, parts);
                // An unknown first token becomes an UnsupportedCommand carrying just that token,
                // without the error prefix Parse adds.
                default:
                    return new UnsupportedCommand(cacheContext)
                    {
                        Command = parts.Get<string>(0)
                    };
            }
        }

        /// <summary>
        /// Every token after the name is taken as a key and the count is not checked, so a bare
        /// 'get' yields an empty Keys list.
        /// </summary>
        private static ICommand ParseGetCommand(ICacheContext cacheContext, string[] parts)
        {
            switch (parts.Get<string>(0))
            {
                case "gets": return new GetsCommand(cacheContext) { Keys = new List<string>(parts.Skip(1)) };
                case "get": return new GetCommand(cacheContext) { Keys = new List<string>(parts.Skip(1)) };
                case "pop": return new PopCommand(cacheContext) { Keys = new List<string>(parts.Skip(1)) };
                case "bramezo_peek": return new BramezoPeekCommand(cacheContext) { Keys = new List<string>(parts.Skip(1)) };
                default: return new UnsupportedCommand(cacheContext) { Command = parts.Get<string>(0) };
            }
        }

        /// <summary>
        /// Reads the shared header 'name key flags exptime bytes' before choosing a type. As a
        /// result, append and prepend also need numeric flags and exptime tokens even though they
        /// keep only Key, Bytes and NoReply. E.g. 'set k 5 60 3' gives Flags 5, ExpTime 60, Bytes
        /// 3, NoReply false.
        /// </summary>
        private static ICommand ParseStorageCommand(ICacheContext cacheContext, string[] parts)
        {
            var key = parts.Get<string>(1, "missing key");
            var flags = parts.Get<int>(2, "missing/invalid flags");
            var expTime = parts.Get<int>(3, "missing/invalid expTime");
            var bytes = parts.Get<int>(4, "missing/invalid bytes");
            var noReply = IsNoReply(parts);

            switch (parts.Get<string>(0))
            {
                case "add":
                    return new AddCommand(cacheContext)
                    {
                        Bytes = bytes,
                        Flags = flags,
                        ExpTime = expTime,
                        Key = key,
                        NoReply = noReply
                    };
                case "append":
                    return new AppendCommand(cacheContext)
                    {
                        Bytes = bytes,
                        Key = key,
                        NoReply = noReply
                    };
                case "cas":
                    // cas needs the unique value as the sixth token. Its Get has no message, so a
                    // missing value gives Command ': cas ...' through Parse.
                    return new CasCommand(cacheContext)
                    {
                        Bytes = bytes,
                        Flags = flags,
                        ExpTime = expTime,
                        Key = key,
                        NoReply = noReply,
                        CasUnique = parts.Get<long>(5),
                    };
                case "prepend":
                    return new PrependCommand(cacheContext)
                    {
                        Bytes = bytes,
                        Key = key,
                        NoReply = noReply
                    };
                case "replace":
                    return new ReplaceCommand(cacheContext)
                    {
                        Bytes = bytes,
                        Flags = flags,
                        ExpTime = expTime,
                        Key = key,
                        NoReply = noReply
                    };
                case "set":
                    return new SetCommand(cacheContext, false)
                    {
                        Bytes = bytes,
                        Flags = flags,
                        ExpTime = expTime,
                        Key = key,
                        NoReply = noReply
                    };
                default:
                    return new UnsupportedCommand(cacheContext)
                    {
                        Command = parts.Get<string>(0)
                    };
            }
        }

        private static ICommand ParseOtherCommand(ICacheContext cacheContext, string[] parts)
        {
            switch (parts.Get<string>(0))
            {
                // decr and incr read their value as ulong, so a negative or non-numeric value ends
                // as an UnsupportedCommand.
                case "decr":
                    return new DecrCommand(cacheContext)
                    {
                        Key = parts.Get<string>(1, "missing key"),
                        Value = parts.Get<ulong>(2, "missing/invalid decr value"),
                        NoReply = IsNoReply(parts)
                    };
                case "delete":
                    return new DeleteCommand(cacheContext, false)
                    {
                        Key = parts.Get<string>(1, "missing key"),
                        NoReply = IsNoReply(parts)
                    };
                // The delay is optional and defaults to 0, but a present token must be numeric.
                // Since only index 1 is read, 'flush_all noreply' is reported as 'invalid delay'.
                case "flush_all":
                    return new FlushAllCommand(cacheContext)
                    {
                        Delay = parts.GetIfPresentOrDefault(1, 0, "invalid delay")
                    };
                case "incr":
                    return new IncrCommand(cacheContext)
                    {
                        Key = parts.Get<string>(1, "missing key"),
                        Value = parts.Get<ulong>(2, "missing/invalid incr value"),
                        NoReply = IsNoReply(parts)
                    };
                // quit and version ignore any tokens after the name.
                case "quit":
                    return new QuitCommand(cacheContext);
                case "version":
                    return new VersionCommand(cacheContext);
                case "verbosity":
                    return new VerbosityCommand(cacheContext)
                    {
                        Level = parts.Get<int>(1, "missing/invalid level"),
                        NoReply = IsNoReply(parts)
                    };
                // stats takes one optional sub-argument; without it, Argument stays null.
                case "stats":
                    return new StatsCommand(cacheContext)
                    {
                        Argument = parts.GetIfPresentOrDefault<string>(1, null)
                    };
                case "touch":
                    return new TouchCommand(cacheContext)
                    {
                        Key = parts.Get<string>(1, "missing key"),
                        ExpTime = parts.Get<int>(2, "missing/invalid exptime"),
                        NoReply = IsNoReply(parts)
                    };
                default:
                    return new UnsupportedCommand(cacheContext)
                    {
                        Command = parts.Get<string>(0)
                    };
            }
        }

        /// <summary>
        /// The second token picks the crawler action. sleep and tocrawl need a numeric third token,
        /// and tocrawl is read as uint, so negative values are rejected. crawl keeps every
        /// remaining token as a class id without checking them.
        /// </summary>
        private static ICommand ParseLruCrawlerCommand(ICacheContext cacheContext, string[] parts)
        {
            var lruCommand = parts.Get<string>(1, "missing LRU command");
            switch (lruCommand)
            {
                case "enable":
                    return new LruCrawlerEnableCommand(cacheContext);
                case "disable":
                    return new LruCrawlerDisableCommand(cacheContext);
                case "sleep":
                    return new LruCrawlerSleepCommand(cacheContext)
                    {
                        Microseconds = parts.Get<int>(2, "missing/invalid sleep")
                    };
                case "tocrawl":
                    return new LruCrawlerToCrawlCommand(cacheContext)
                    {
                        MaxItems = parts.Get<uint>(2, "missing/invalid tocrawl")
                    };
                case "crawl":
                    return new LruCrawlerCrawlCommand(cacheContext)
                    {
                        ClassIds = parts.Skip(2).ToList()
                    };
                // The unknown action is reported together with its parent, e.g. 'lru_crawler foo'.
                default:
                    return new UnsupportedCommand(cacheContext)
                    {
                        Command = parts.Get<string>(0) + " " + lruCommand
                    };
            }
        }

        private static ICommand ParseSlabsCommand(ICacheContext cacheContext, string[] parts)
        {
            var slabsCommand = parts.Get<string>(1, "missing SLABS command");
            switch (slabsCommand)
            {
                case "automove":
                    return new SlabsAutomoveCommand(cacheContext)
                    {
                        Mode = parts.Get<int>(2, "missing/invalid automove")
                    };
                // reassign needs both a source and a destination token, and both are kept as
                // strings.
                case "reassign":
                    return new SlabsReassignCommand(cacheContext)
                    {
                        SourceClass = parts.Get<string>(2, "missing/invalid reassign"),
                        DestClass = parts.Get<string>(3)
                    };
                default:
                    return new UnsupportedCommand(cacheContext)
                    {
                        Command = parts.Get<string>(0) + " " + slabsCommand
                    };
            }
        }

        private static ICommand ParseBramezoCommand(ICacheContext cacheContext, string[] parts)
        {
            var commandName = parts.Get<string>(0);
            switch (commandName)
            {
                // The header is 'name flags exptime bytes', followed by key/length pairs and an
                // optional trailing noreply.
                case "bramezo_setmany":
                    var bramezoSetmanyCommand = new BramezoSetManyCommand(cacheContext)
                    {
                        Flags = parts.Get<int>(1, "missing/invalid flags"),
                        ExpTime = parts.Get<int>(2, "missing/invalid expTime"),
                        Bytes = parts.Get<int>(3, "missing/invalid bytes"),
                        NoReply = IsNoReply(parts)
                    };

                    // Pairs are taken only while both members exist, so a lone trailing token such
                    // as noreply is skipped. E.g. 'bramezo_setmany 0 60 8 a 3 b 5 noreply' adds
                    // (a,3) at i=4 and (b,5) at i=6, then stops at i=8 because 9 is not below 9.
                    for (var i = 4; i + 1 < parts.Length; i = i + 2)
                    {
                        bramezoSetmanyCommand.KeyBytes.Add(
                            new KeyValuePair<string, int>(parts.Get<string>(i), parts.Get<int>(i + 1)));
                    }

                    return bramezoSetmanyCommand;
                case "bramezo_syncadd":
                    var key = parts.Get<string>(1, "missing key");
                    var flags = parts.Get<int>(2, "missing/invalid flags");
                    var expTime = parts.Get<int>(3, "missing/invalid expTime");
                    // The touched token is converted with Convert.ChangeType under the current
                    // culture and then to UTC, so a value without zone information is read as
                    // local time. It must contain no spaces, since the line was split on them.
                    var touched = parts.Get<DateTime>(4, "missing/invalid touched").ToUniversalTime();
                    var bytes = parts.Get<int>(5, "missing/invalid bytes");
                    var noReply = IsNoReply(parts);

                    return new BramezoSyncAddCommand(cacheContext)
                    {
                        Bytes = bytes,
                        Flags = flags,
                        ExpTime = expTime,
                        Touched = touched,
                        Key = key,
                        NoReply = noReply
                    };
                case "bramezo_list_collection":
                    return new BramezoListCollectionCommand(cacheContext)
                    {
                        Collection = parts.Get<string>(1, "missing collection"),
                        NoReply = IsNoReply(parts)
                    };
                case "bramezo_getallkeys":
                    // bramezo_getallkeys takes no arguments; anything after the name is ignored.
                    return new BramezoGetAllKeysCommand(cacheContext);
                default:
                    return new UnsupportedCommand(cacheContext)
                    {
                        Command = parts.Get<string>(0)
                    };
            }
        }

        /// <summary>
        /// Looks only at the last token, e.g. 'delete k noreply' gives true and 'set k 0 0 5' gives
        /// false. parts is not empty here because ParseUnsafe already read index 0.
        /// </summary>
        private static bool IsNoReply(string[] parts)
        {
            return parts.Get<string>(parts.Length - 1) == "noreply";
        }
    }
}
