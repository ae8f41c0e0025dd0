/*
 * Parses text-protocol replies from a stream into Result objects: single status lines, VALUE
 * blocks from get and gets, STAT lines, KEY listings and key/value listings. Every multi-line
 * reader loops line by line until 'END' or until no line is left, and malformed lines raise
 * ProtocolException quoting the line number. Lines come from one helper that reads up to a newline
 * and strips trailing whitespace, including the CR.
 */
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIVITIA.Welfare.Common.MemoryCache.Protocol
{
    public class TextResultReader : IResultReader
    {
        private int MaxResultSize { get; }

        public TextResultReader(CacheConfiguration cacheConfiguration)
        {
            // Captured once here, so later changes to the configuration do not affect this reader.
            this.MaxResultSize = cacheConfiguration.ItemMaxSizeBytes;
        }

        public Result ReadResult(Stream stream)
        {
            // The whole trimmed line becomes the status; it is null when no line could be read.
            return new Result(ReadLine(stream));
        }

        public Result ReadGetResult(Stream stream)
        {
            // Passed by reference so the wrapper can report the line the parser had reached when
            // it failed.
            int lineNum = 1;
            Result result;
            try
            {
                result = ReadGetResultUnsafe(stream, ref lineNum);
            }
            catch (PartsException ex)
            {
                // Field parsing failures become a ProtocolException with the line number added.
                throw new ProtocolException(string.Format("malformed VALUE in Get/Gets result on line {0}. {1}", lineNum, ex.Message));
            }
            return result;
        }

        private Result ReadGetResultUnsafe(Stream stream, ref int lineNum)
        {
            Result result = new Result("")
            {
                Objects = new List<CacheObject>()
            };
            string line = ReadLine(stream);
            while (line != null && line != "END")
            {
                string[] parts = line.Split(new char[]
                {
                    ' '
                });
                // Needs at least VALUE, key, flags and length; the cas field is optional.
                if (parts.Length < 4 || StringArrayUtil.Get<string>(parts, 0, "") != "VALUE")
                {
                    throw new ProtocolException(string.Format("malformed Get/Gets result on line {0}. line {1}", lineNum, line));
                }
                string key = StringArrayUtil.Get<string>(parts, 1, "missing key");
                short flags = StringArrayUtil.Get<short>(parts, 2, "missing/malformed flags");
                int length = StringArrayUtil.Get<int>(parts, 3, "missing/malformed length");
                // Bounds the allocation below: with a 2,097,152-byte limit, a length of 3,000,000
                // is refused before any data is read.
                if (length < 0 || length > this.MaxResultSize)
                {
                    throw new ProtocolException(string.Format("malformed VALUE in Get/Gets result on line {0}. bytes {1} is not between 0 and {2} inclusive", lineNum, parts[3], this.MaxResultSize));
                }
                // An absent cas means 0: 'VALUE foo 0 5' gives cas 0, and 'VALUE foo 0 5 42' gives
                // 42.
                long casunique = StringArrayUtil.GetIfPresentOrDefault<long>(parts, 4, 0L, "malformed cas");
                byte[] data = new byte[length];
                // Exactly length bytes are read, so the data may itself contain CR or LF.
                StreamUtil.ReadAll(stream, data);
                byte[] terminator = new byte[2];
                StreamUtil.ReadAll(stream, terminator);
                // The block must end with CR LF (13, 10); anything else means the length and the
                // data disagree.
                if (terminator[0] != 13 || terminator[1] != 10)
                {
                    throw new ProtocolException(string.Format("data section not properly terminated, expected 1310 got {0}{1}", terminator[0], terminator[1]));
                }
                CacheObject item = new CacheObject
                {
                    Data = data,
                    Flags = flags,
                    Key = key,
                    Cas = casunique
                };
                result.Objects.Add(item);
                line = ReadLine(stream);
                // Counts header lines only; data blocks do not advance it.
                lineNum++;
            }
            return result;
        }

        public Result ReadStatsResult(Stream stream)
        {
            Result result = new Result("")
            {
                Dataset = new Dictionary<string, string>()
            };
            string line = ReadLine(stream);
            int lineNum = 1;
            while (line != null && line != "END")
            {
                // Split into at most 4 parts, so the last part keeps any further spaces.
                string[] parts = line.Split(new char[]
                {
                    ' '
                }, 4);
                // A plain STAT line must have exactly 3 parts; a value containing spaces makes 4
                // parts and is rejected unless the line is STAT_VERBOSE.
                if (parts[0] == "STAT" && parts.Length == 3)
                {
                    result.Dataset[parts[1]] = parts[2];
                }
                else
                {
                    if (!(parts[0] == "STAT_VERBOSE") || parts.Length != 4)
                    {
                        throw new ProtocolException(string.Format("malformed Stats result on line {0}. line {1}", lineNum, line));
                    }
                    // Verbose lines key on their first two words: 'STAT_VERBOSE items 1 number 5'
                    // stores 'number 5' under 'items 1'. Repeated keys overwrite earlier ones.
                    result.Dataset[parts[1] + " " + parts[2]] = parts[3];
                }
                line = ReadLine(stream);
                lineNum++;
            }
            return result;
        }

        public Result ReadGetAllKeysResult(Stream stream)
        {
            Result result = new Result("")
            {
                Dataset = new Dictionary<string, string>()
            };
            string line = ReadLine(stream);
            int lineNum = 1;
            // Only the first line is checked; an ERROR reply becomes the status, and Dataset stays
            // empty.
            if (line != null && line.StartsWith("ERROR"))
            {
                result.Status = line;
                return result;
            }
            while (line != null && line != "END")
            {
                // The key is everything before the first space, and the value is the rest, spaces
                // included.
                string[] parts = line.Split(new char[]
                {
                    ' '
                }, 2);
                if (parts.Length != 2)
                {
                    throw new ProtocolException(string.Format("malformed GetAllKeys result on line {0}. line {1}", lineNum, line));
                }
                // Add throws on a repeated key, unlike the indexer used for stats.
                result.Dataset.Add(parts[0], parts[1]);
                line = ReadLine(stream);
                lineNum++;
            }
            return result;
        }

        public Result ReadKeyResult(Stream stream)
        {
            int lineNum = 1;
            Result result;
            try
            {
                result = ReadKeyResultUnsafe(stream, ref lineNum);
            }
            catch (PartsException ex)
            {
                throw new ProtocolException(string.Format("malformed KEY in ListCollection result on line {0}. {1}", lineNum, ex.Message));
            }
            return result;
        }

        private static Result ReadKeyResultUnsafe(Stream stream, ref int lineNum)
        {
            Result result = new Result("")
            {
                Objects = new List<CacheObject>()
            };
            string line = ReadLine(stream);
            while (line != null && line != "END")
            {
                string[] parts = line.Split(new char[]
                {
                    ' '
                });
                // Each line must be exactly 'KEY name'; names containing spaces are rejected.
                if (parts.Length != 2 || StringArrayUtil.Get<string>(parts, 0, "") != "KEY")
                {
                    throw new ProtocolException(string.Format("malformed ListCollection result on line {0}. line {1}", lineNum, line));
                }
                string key = StringArrayUtil.Get<string>(parts, 1, "missing key");
                // Only Key is set, matching the KEY lines that TextResultWriter emits for items
                // without data.
                CacheObject item = new CacheObject
                {
                    Key = key
                };
                result.Objects.Add(item);
                line = ReadLine(stream);
                lineNum++;
            }
            return result;
        }

        private static string ReadLine(Stream stream)
        {
            // Reads up to a newline; TrimEnd with no characters removes all trailing whitespace,
            // so the CR and any trailing spaces go.
            string line = StreamUtil.ReadUntil(stream, '\n', null, -1L);
            if (line != null)
            {
                return line.TrimEnd(Array.Empty<char>());
            }
            return null;
        }
    }
}
