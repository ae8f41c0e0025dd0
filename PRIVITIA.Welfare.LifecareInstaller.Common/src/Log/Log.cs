/*
 * Writes installation trace lines to a per-install file and keeps Warning, Error and Critical
 * messages in memory for GetMessageList. Lines below the configured level are not written to the
 * file. Writes are serialized on a static lock. If a write fails, the line is kept in a static
 * buffer and also reported to an event log. The next successful write flushes that buffer ahead of
 * its own line. GetHtmlLog and GetPlainTextLog read the file back.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text; using PRIVITIA.Welfare.LifecareInstaller.Common.OS;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
    public class Log : ILog
    {
      private static readonly object LockObject = new object();
      /// <summary>
      /// Static, so lines that failed to write are shared by every Log instance and retried by
      /// whichever instance writes next.
      /// </summary>
      private static List<string> _failedLogItems = new List<string>();
      private readonly List<LogItem> _messages;
      private readonly string _logFolder;
      private readonly LogEventType _logLevel;

      public string LogPath { get; private set; }

      public Log(LogEventType logLevel, string logFolder, string installId)
      {
          _messages = new List<LogItem>();
          _logLevel = logLevel;
          _logFolder = logFolder;
          // For example, installId "42" gives <logFolder>\install_42.log.
          LogPath = Path.Combine(_logFolder, "install_" + installId + ".log");
      }

      [StringFormatMethod("fmt")]
      public void TraceMsg(LogEventType logType, string fmt, params object[] args)
      {
        var txt = string.Format(fmt, args).Trim();
        // Only these three severities reach the message list, regardless of _logLevel. The file
        // write below is filtered separately.
        if (logType == LogEventType.Critical
          || logType == LogEventType.Error
          || logType == LogEventType.Warning)
          _messages.Add(new LogItem { Type = logType, Message = txt, Callstack = "" });
        TraceToFile(logType, txt);
      }

      [StringFormatMethod("fmt")]
      public void TraceMsg(LogEventType logEventType, Exception e, string fmt, params object[] args)
      {
        var txt = string.Format(fmt, args).Trim();
        if (logEventType == LogEventType.Critical
          || logEventType == LogEventType.Error
          || logEventType == LogEventType.Warning)
          _messages.Add(new LogItem { Type = logEventType, Message = txt, Callstack = "" });
        // Only the file line gets the exception chain and stack traces; the in-memory item keeps
        // the plain message.
        txt = txt + "\r\n" + GetExceptionStackMessages(e, true);
        TraceToFile(logEventType, txt);
      }

      private void TraceToFile(LogEventType logEventType, string text)
      {
        // Relies on the enum's numeric order: smaller values count as less severe and are dropped.
        if (logEventType < _logLevel)
          return;

        // This sits outside the try, so a failure to create the folder propagates to the caller
        // instead of being buffered.
        if (!Directory.Exists(_logFolder)) Directory.CreateDirectory(_logFolder);

        try
        {
          lock (LockObject)
          {
            using (StreamWriter sw = new StreamWriter(LogPath, true, Encoding.Default))
            {
              if (_failedLogItems.Count > 0)
                TryWriteFailedLogitems(sw);

              sw.WriteLine(GetLogRowWithCurrentDateTime(logEventType, text));
            }
          }
        }
        catch (Exception ex)
        {
          lock (LockObject)
          {
            // The first buffered failure gets a Verbose line recording the exception, placed ahead
            // of the lost text.
            if(_failedLogItems.Count == 0)
              _failedLogItems.Add(GetLogRowWithCurrentDateTime(LogEventType.Verbose, "Failed to log! Exception: " + ex.Message));
            _failedLogItems.Add(GetLogRowWithCurrentDateTime(logEventType, text));
          }
          LogToEventLog("LifecareInstaller failed to write to installation log " + LogPath + Environment.NewLine + "Exception: " + ex.Message + Environment.NewLine + "LogText: " + text);
        }
      }

      private void TryWriteFailedLogitems(StreamWriter sw)
      {
        try
        {
          // Iterates a snapshot and removes from the front as each line is written. If a write
          // throws part-way, only the lines not yet written stay buffered, and the exception is
          // swallowed.
          foreach(var txt in _failedLogItems.ToArray())
          {
            sw.WriteLine(txt);
            _failedLogItems.RemoveAt(0);
          }
        }
        catch (Exception) { }
      }

      private string GetLogRowWithCurrentDateTime(LogEventType logEventType, string text)
      {
        var date = DateTime.Now;
        // For example, "2024-03-05 09:07:03.045  Error: text ", with two spaces before the level
        // and a trailing space.
        return string.Format("{0}-{1}-{2} {3}:{4}:{5}.{6}  {7}: {8} ",
            date.Year,
            date.Month.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'),
            date.Day.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'),
            date.Hour.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'),
            date.Minute.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'),
            date.Second.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'),
            date.Millisecond.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0'),
            logEventType,
            text);
      }

    private static void LogToEventLog(string text)
    {
      var eventLogWriter = new EventLog();
      eventLogWriter.WriteError("{0}", text);
    }

    public List<LogItem> GetMessageList()
    {
      // Returns the live list, so later traces show up in it and changes made by callers affect
      // it.
      return _messages;
    }

      public string GetHtmlLog()
      {
        // The color carries over to lines without a level marker, so exception and stack-trace
        // continuation lines keep their entry's color.
        var htmlColor = "#000000";
        string htmlLog = string.Empty;
        // FileShare.ReadWrite allows reading while the file is open for appending. FileMode.Open
        // throws if nothing has been logged yet.
        using (FileStream fs = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
          using (StreamReader sr = new StreamReader(fs))
          {
            while (sr.Peek() >= 0)
            {
              string s = System.Web.HttpUtility.HtmlEncode(sr.ReadLine() ?? "");//replace < and > with &lt; and &gt;

              if (s.Contains(string.Format("  {0}:", LogEventType.Critical)))
                htmlColor = "#E51400";
              else if (s.Contains(string.Format("  {0}:", LogEventType.Error)))
                htmlColor = "#E51400";
              else if (s.Contains(string.Format("  {0}:", LogEventType.Information)))
                htmlColor = "#000000";
              else if (s.Contains(string.Format("  {0}:", LogEventType.Start)))
                htmlColor = "#60A917";
              else if (s.Contains(string.Format("  {0}:", LogEventType.Stop)))
                htmlColor = "#A20025";
              else if (s.Contains(string.Format("  {0}:", LogEventType.Verbose)))
                htmlColor = "#777777";
              else if (s.Contains(string.Format("  {0}:", LogEventType.Warning)))
                htmlColor = "#FA6800";

              // Each line gets its own pre element, so spacing is kept without gaps between lines.
              htmlLog += "<pre style='margin:0;'><span style='color:" + htmlColor + ";'>" + s + "</span></pre>";
            }
          }
        }
        return htmlLog;
      }

    public string GetPlainTextLog()
    {
      string plainTextLog = string.Empty;
      using (FileStream fs = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        using (StreamReader sr = new StreamReader(fs))
        {
            while (sr.Peek() >= 0)
            {
              string s = sr.ReadLine() ?? "";
              plainTextLog += s + Environment.NewLine;
            }
        }
      }
      return plainTextLog;
    }

    /// <summary>
    /// Each inner exception is indented two more spaces than its outer one and separated by a blank
    /// line. For example, the first inner exception gets four spaces.
    /// </summary>
    private static string GetExceptionStackMessages(Exception e, bool includeCallStack)
    {
      var indent = "  ";
      var exceptionTxt = indent + e.GetType().Name + ": " + e.Message;
      if (includeCallStack)
        exceptionTxt = exceptionTxt + "\r\n" + indent + "StackTrace:\r\n" + e.StackTrace;

      for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
      {
        indent += "  ";
        exceptionTxt = exceptionTxt + "\r\n\r\n" + indent + inner.GetType().Name + ": " + inner.Message;
        if (includeCallStack)
          exceptionTxt = exceptionTxt + "\r\n" + indent + "StackTrace:\r\n" + inner.StackTrace;
      }

      return exceptionTxt;
    }
  }
}
