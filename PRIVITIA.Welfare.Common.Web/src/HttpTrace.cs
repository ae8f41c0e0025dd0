/*
 * Appends diagnostic dumps of HTTP requests and responses, plain text lines and raw bytes to a
 * text file named after a request id, and does nothing while the state is Off. No handle is kept
 * between calls: each public write method calls Open, writes, then calls Close in a finally block,
 * so several instances with the same id can append to one file in turn. Open retries briefly when
 * the file is busy. WriteProperty and WriteHeaders use the current writer, so they only work
 * between an Open and its Close.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.IO;
using System.Threading;

namespace PRIVITIA.Welfare.Common.Web
{
    public class HttpTrace
    {
        public enum State
        {
            Off,
            On
        }

        private State m_state;

        private FileStream m_file;
        private StreamWriter m_writer;

        private string m_id;
        private string m_origin;

        /// <summary>
        /// Prefix for WriteLine text and for every property and header line; the origin heading
        /// lines in WritePacket are written without it.
        /// </summary>
        private static string Indent = "--- ";

        /// <summary>
        /// Leaves m_origin null, so the WritePacket methods write no heading line before the
        /// properties.
        /// </summary>
        public HttpTrace(State state, string id)
        {
            m_state = state;
            m_id = id;
        }

        public HttpTrace(State state, string origin, string id)
        {
            m_state = state;
            m_origin = origin;
            m_id = id;
        }

        /// <summary>
        /// Opens the trace file for appending and wraps it in a writer stored in m_writer; every
        /// public write method calls this and pairs it with Close.
        /// </summary>
        private void Open()
        {
            // The id names the file, so it is required; the exception is raised before any file
            // access, and the caller's finally still runs Close.
            if (string.IsNullOrEmpty(m_id))
            {
                throw new Exception("No request id!");
            }
            // For example, id "42" gives the file name Trace_42.txt in a fixed directory.
            var path = string.Format("C:\\Source\\Velletec_dev_2009\\Common.Main\\Components\\Services\\ServiceBus\\Trace_{0}.txt", m_id);
            // If the fixed directory is absent, the same file name is used in the system temp
            // directory instead.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                path = Path.Combine(Path.GetTempPath(), Path.GetFileName(path));
            }
            // Up to 10 attempts: an IOException on attempts 0 to 8 waits 100 ms and tries again,
            // so the waits add up to about 0.9 s before attempt 9 rethrows.
            for (var attempt = 0; attempt < 10; attempt++)
            {
                try
                {
                    m_file = new FileStream(path, FileMode.Append, FileAccess.Write);
                }
                catch (IOException)
                {
                    if (attempt >= 9)
                    {
                        throw;
                    }
                    Thread.Sleep(100);
                    continue;
                }
                // Reached only after the FileStream opened, ending the retry loop.
                break;
            }
            m_writer = new StreamWriter(m_file);
        }

        /// <summary>
        /// The null checks cover a first call whose Open threw before either field was assigned.
        /// </summary>
        private void Close()
        {
            if (m_writer != null)
            {
                m_writer.Close();
            }
            if (m_file != null)
            {
                m_file.Close();
            }
        }

        public void WriteLine(string text)
        {
            if (m_state == State.Off)
            {
                return;
            }
            try
            {
                Open();
                m_writer.WriteLine(Indent + text);
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Writes one line per header key, marked with "^" so headers stand apart from properties,
        /// e.g. "--- ^Accept=text/xml".
        /// </summary>
        private void WriteHeaders(NameValueCollection headers)
        {
            foreach (var header in headers.Keys)
            {
                // NameValueCollection.Get joins the values of a repeated key with commas, so each
                // key gives exactly one line.
                WriteProperty("^" + header, headers.Get((string)header));
            }
        }

        /// <summary>
        /// Dumps a selection of HttpListenerRequest properties and then all of its headers in a
        /// single open/close cycle.
        /// </summary>
        public void WritePacket(HttpListenerRequest packet)
        {
            if (m_state == State.Off)
            {
                return;
            }
            try
            {
                Open();
                // The origin heading says which packet type follows, so dumps from different
                // overloads can be told apart in one file.
                if (m_origin != null)
                {
                    m_writer.WriteLine(string.Format("{0} as a HttpListenerRequest.", m_origin));
                }
                WriteProperty("ContentEncoding", packet.ContentEncoding);
                WriteProperty("ContentLength64", packet.ContentLength64);
                WriteProperty("ContentType", packet.ContentType);
                WriteProperty("HasEntityBody", packet.HasEntityBody);
                WriteProperty("HttpMethod", packet.HttpMethod);
                WriteProperty("IsAuthenticated", packet.IsAuthenticated);
                WriteProperty("IsLocal", packet.IsLocal);
                WriteProperty("IsSecureConnection", packet.IsSecureConnection);
                WriteProperty("KeepAlive", packet.KeepAlive);
                WriteProperty("ProtocolVersion", packet.ProtocolVersion);
                WriteProperty("QueryString", packet.QueryString);
                WriteProperty("RawUrl", packet.RawUrl);
                WriteProperty("Url", packet.Url);
                WriteProperty("UserHostAddress", packet.UserHostAddress);
                WriteProperty("UserHostName", packet.UserHostName);
                WriteProperty("UserLanguages", packet.UserLanguages);
                WriteHeaders(packet.Headers);
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Same pattern as the request overload, for the properties of an HttpListenerResponse.
        /// </summary>
        public void WritePacket(HttpListenerResponse packet)
        {
            if (m_state == State.Off)
            {
                return;
            }
            try
            {
                Open();
                if (m_origin != null)
                {
                    m_writer.WriteLine(string.Format("{0} as a HttpListenerResponse.", m_origin));
                }
                WriteProperty("ContentEncoding", packet.ContentEncoding);
                WriteProperty("ContentLength64", packet.ContentLength64);
                WriteProperty("ContentType", packet.ContentType);
                WriteProperty("KeepAlive", packet.KeepAlive);
                WriteProperty("ProtocolVersion", packet.ProtocolVersion);
                WriteProperty("SendChunked", packet.SendChunked);
                WriteProperty("StatusCode", packet.StatusCode);
                WriteProperty("StatusDescription", packet.StatusDescription);

                WriteHeaders(packet.Headers);
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Same pattern, for a client-side HttpWebResponse.
        /// </summary>
        public void WritePacket(HttpWebResponse packet)
        {
            if (m_state == State.Off)
            {
                return;
            }
            try
            {
                Open();
                if (m_origin != null)
                {
                    m_writer.WriteLine(string.Format("{0} as a HttpWebResponse.", m_origin));
                }
                WriteProperty("CharacterSet", packet.CharacterSet);
                WriteProperty("ContentEncoding", packet.ContentEncoding);
                WriteProperty("ContentLength", packet.ContentLength);
                WriteProperty("ContentType", packet.ContentType);
                WriteProperty("Method", packet.Method);
                WriteProperty("ProtocolVersion", packet.ProtocolVersion);
                WriteProperty("ResponseUri", packet.ResponseUri);
                WriteProperty("Server", packet.Server);
                WriteProperty("StatusCode", packet.StatusCode);
                WriteProperty("StatusDescription", packet.StatusDescription);

                WriteHeaders(packet.Headers);
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Same pattern, for an outgoing HttpWebRequest.
        /// </summary>
        public void WritePacket(HttpWebRequest packet)
        {
            if (m_state == State.Off)
            {
                return;
            }
            try
            {
                Open();
                if (m_origin != null)
                {
                    m_writer.WriteLine(string.Format("{0} as a HttpWebRequest.", m_origin));
                }
                WriteProperty("Accept", packet.Accept);
                // Address and RequestUri are converted explicitly; any other value is formatted by
                // string.Format inside WriteProperty.
                WriteProperty("Address", packet.Address.ToString());
                WriteProperty("AllowWriteStreamBuffering", packet.AllowWriteStreamBuffering);
                WriteProperty("Connection", packet.Connection);
                WriteProperty("ConnectionGroupName", packet.ConnectionGroupName);
                WriteProperty("ContentLength", packet.ContentLength);
                WriteProperty("ContentType", packet.ContentType);
                WriteProperty("Expect", packet.Expect);
                WriteProperty("KeepAlive", packet.KeepAlive);
                WriteProperty("MediaType", packet.MediaType);
                WriteProperty("Method", packet.Method);
                WriteProperty("ProtocolVersion", packet.ProtocolVersion);
                WriteProperty("ReadWriteTimeout", packet.ReadWriteTimeout);
                WriteProperty("Referer", packet.Referer);
                WriteProperty("RequestUri", packet.RequestUri.ToString());
                WriteProperty("SendChunked", packet.SendChunked);
                WriteProperty("Timeout", packet.Timeout);
                WriteProperty("TransferEncoding", packet.TransferEncoding);
                WriteProperty("UserAgent", packet.UserAgent);

                WriteHeaders(packet.Headers);
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Writes the first count bytes of buffer straight to the FileStream, with no indent and no
        /// newline, so raw body data lands in the file between the text lines.
        /// </summary>
        public void Write(byte[] buffer, int count)
        {
            if (m_state == State.Off)
            {
                return;
            }
            try
            {
                Open();
                m_file.Write(buffer, 0, count);
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Formats one "key=value" line; a null value formats as empty text, e.g. "---
        /// ContentType=".
        /// </summary>
        private void WriteProperty(string key, object value)
        {
            m_writer.WriteLine(string.Format("{0}{1}={2}", Indent, key, value));
        }
    }
}
