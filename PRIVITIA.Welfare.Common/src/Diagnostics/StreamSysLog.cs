/*
 * Writes each report as text lines to a stream. The first line holds an optional
 * session-and-sequence id, an optional timestamp, the level in brackets and the message. In
 * verbose mode it is followed by indented inner-message lines, a sorted information block and a
 * content block. SysLogBaseWrapper's public Report methods fill the information dictionary and
 * call the protected Report here, which clears it again. All writes for one report happen under
 * one lock and are flushed together, and the id is returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public class StreamSysLog : SysLogBaseWrapper
    {
        /// <summary>
        /// Guards the writer so the lines of concurrent reports never interleave.
        /// </summary>
        private readonly object _writerLock = new object();
        private readonly StreamWriter _writer;
        /// <summary>
        /// The first 8 characters of a fresh GUID, telling apart the output of different instances
        /// that share a file.
        /// </summary>
        private readonly string _sessionId;
        /// <summary>
        /// Sequence counter, advanced only through Interlocked so ids stay unique without the lock.
        /// </summary>
        private long _logId;
        private readonly string _dateTimeFormat;
        private readonly bool _writeLogId;
        private readonly bool _writeDateTime;
        private readonly bool _verbose;
        /// <summary>
        /// Defaults: day-first timestamp format, with the log id, the timestamp and the verbose
        /// output all written.
        /// </summary>
        public StreamSysLog(Stream outputStream)
            : this(outputStream, "dd/MM/yyyy HH:mm:ss", /*logId*/true, /*verbose*/true)
        {
        }
        public StreamSysLog(Stream outputStream, string dateTimeFormat, bool writeLogId, bool verbose)
            : this(outputStream, dateTimeFormat, /*DateTime*/true, writeLogId, verbose)
        {
        }
        public StreamSysLog(Stream outputStream, string dateTimeFormat, bool writeDateTime, bool writeLogId, bool verbose)
        {
            if (outputStream == null)
                throw new ArgumentNullException("outputStream");

            // The writer is kept for the lifetime of the instance and wraps the caller's stream.
            _writer = new StreamWriter(outputStream);
            _sessionId = Guid.NewGuid().ToString().Substring(0, 8); // Session id

            _dateTimeFormat = dateTimeFormat;
            _writeLogId = writeLogId;
            _writeDateTime = writeDateTime;
            _verbose = verbose;

        }

        protected override string Report(string message, SysLogAgent.LogLevel level, Dictionary<string, string> information)
        {
            // Interlocked.Increment returns the new value, so subtracting 1 numbers the reports
            // from 0: the first id reads "xxxxxxxx-0 ". The returned id keeps its trailing space.
            string logId = string.Format("{0}-{1} ", _sessionId, Interlocked.Increment(ref _logId) - 1);
            // Uses local time. In a custom format string, '/' is replaced by the current culture's
            // date separator, so "dd/MM/yyyy" prints dashes under sv-SE.
            string dateTime = DateTime.Now.ToString(_dateTimeFormat) + " ";
            StringBuilder sb = new StringBuilder();
            if (_writeLogId)
                sb.Append(logId);
            if (_writeDateTime)
                sb.Append(dateTime);
            sb.Append(string.Format("[{0}] ", level));
            // The length of the header, used to indent inner-message lines under the message text.
            // Example: an 11-character id, a 20-character timestamp and "[Error] " (8 characters)
            // give a padding of 39.
            int padding = sb.Length;

            sb.Append(message);

            lock (_writerLock)
            {
                _writer.WriteLine(sb);

                if (_verbose)
                {
                    // Stacktrace + InnerException message
                    string contentString = null;
                    // The content is taken out of the dictionary so that it is not listed among
                    // the information entries and is written last, in its own block.
                    if (information.ContainsKey("content"))
                    {
                        contentString = information["content"];
                        information.Remove("content");
                    }

                    string innerMessage;
                    // The inner message is split on CRLF or LF, with empty lines dropped, and each
                    // line is indented by the padding.
                    if (information.TryGetValue("InnerMessage", out innerMessage))
                    {
                        foreach (string line in innerMessage.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            _writer.WriteLine(new string(' ', padding) + line);
                        }
                        information.Remove("InnerMessage");
                    }

                    // Write information
                    if (information.Count > 0)
                    {
                        // Sorting the keys makes the block order repeatable, whatever order the
                        // entries were added in.
                        List<string> informationKeys = information.Keys.ToList();
                        informationKeys.Sort();
                        _writer.WriteLine("---- Information -------------------------");
                        foreach (string key in informationKeys)
                        {
                            _writer.WriteLine("{0}={1}", key, information[key]);
                        }
                        _writer.WriteLine("------------------------------------------");
                        // Clears the caller's dictionary. In non-verbose mode the entries are left
                        // as they are, and SysLogBaseWrapper clears them after the call.
                        information.Clear();
                    }

                    // If there exists a contentString, write it from the end
                    if (!string.IsNullOrEmpty(contentString))
                    {
                        _writer.WriteLine("---- Exception   -------------------------");
                        _writer.WriteLine("{0}", contentString);
                        _writer.WriteLine("------------------------------------------");
                    }
                }

                // Flushes once per report, so each complete entry reaches the stream before the
                // lock is released.
                _writer.Flush();
            }

            return logId;
        }
    }
}
