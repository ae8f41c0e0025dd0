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
            this.MaxResultSize = cacheConfiguration.ItemMaxSizeBytes;
        }

        public Result ReadResult(Stream stream)
        {
            return new Result(ReadLine(stream));
        }

        public Result ReadGetResult(Stream stream)
        {
            int lineNum = 1;
            Result result;
            try
            {
                result = ReadGetResultUnsafe(stream, ref lineNum);
            }
            catch (PartsException ex)
            {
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
            string text = ReadLine(stream);
            while (text != null && text != "END")
            {
                string[] array = text.Split(new char[]
                {
                    ' '
                });
                if (array.Length < 4 || StringArrayUtil.Get<string>(array, 0, "") != "VALUE")
                {
                    throw new ProtocolException(string.Format("malformed Get/Gets result on line {0}. line {1}", lineNum, text));
                }
                string key = StringArrayUtil.Get<string>(array, 1, "missing key");
                short flags = StringArrayUtil.Get<short>(array, 2, "missing/malformed flags");
                int num = StringArrayUtil.Get<int>(array, 3, "missing/malformed length");
                if (num < 0 || num > this.MaxResultSize)
                {
                    throw new ProtocolException(string.Format("malformed VALUE in Get/Gets result on line {0}. bytes {1} is not between 0 and {2} inclusive", lineNum, array[3], this.MaxResultSize));
                }
                long casunique = StringArrayUtil.GetIfPresentOrDefault<long>(array, 4, 0L, "malformed cas");
                byte[] array2 = new byte[num];
                StreamUtil.ReadAll(stream, array2);
                byte[] array3 = new byte[2];
                StreamUtil.ReadAll(stream, array3);
                if (array3[0] != 13 || array3[1] != 10)
                {
                    throw new ProtocolException(string.Format("data section not properly terminated, expected 1310 got {0}{1}", array3[0], array3[1]));
                }
                CacheObject item = new CacheObject
                {
                    Data = array2,
                    Flags = flags,
                    Key = key,
                    Cas = casunique
                };
                result.Objects.Add(item);
                text = ReadLine(stream);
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
            string text = ReadLine(stream);
            int num = 1;
            while (text != null && text != "END")
            {
                string[] array = text.Split(new char[]
                {
                    ' '
                }, 4);
                if (array[0] == "STAT" && array.Length == 3)
                {
                    result.Dataset[array[1]] = array[2];
                }
                else
                {
                    if (!(array[0] == "STAT_VERBOSE") || array.Length != 4)
                    {
                        throw new ProtocolException(string.Format("malformed Stats result on line {0}. line {1}", num, text));
                    }
                    result.Dataset[array[1] + " " + array[2]] = array[3];
                }
                text = ReadLine(stream);
                num++;
            }
            return result;
        }

        public Result ReadGetAllKeysResult(Stream stream)
        {
            Result result = new Result("")
            {
                Dataset = new Dictionary<string, string>()
            };
            string text = ReadLine(stream);
            int num = 1;
            if (text != null && text.StartsWith("ERROR"))
            {
                result.Status = text;
                return result;
            }
            while (text != null && text != "END")
            {
                string[] array = text.Split(new char[]
                {
                    ' '
                }, 2);
                if (array.Length != 2)
                {
                    throw new ProtocolException(string.Format("malformed GetAllKeys result on line {0}. line {1}", num, text));
                }
                result.Dataset.Add(array[0], array[1]);
                text = ReadLine(stream);
                num++;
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
            string text = ReadLine(stream);
            while (text != null && text != "END")
            {
                string[] array = text.Split(new char[]
                {
                    ' '
                });
                if (array.Length != 2 || StringArrayUtil.Get<string>(array, 0, "") != "KEY")
                {
                    throw new ProtocolException(string.Format("malformed ListCollection result on line {0}. line {1}", lineNum, text));
                }
                string key = StringArrayUtil.Get<string>(array, 1, "missing key");
                CacheObject item = new CacheObject
                {
                    Key = key
                };
                result.Objects.Add(item);
                text = ReadLine(stream);
                lineNum++;
            }
            return result;
        }

        private static string ReadLine(Stream stream)
        {
            string text = StreamUtil.ReadUntil(stream, '\n', null, -1L);
            if (text != null)
            {
                return text.TrimEnd(Array.Empty<char>());
            }
            return null;
        }
    }
}
