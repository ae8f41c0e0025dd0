/*
 * ILog that records nothing. Traces are discarded, LogPath is null, both log texts are empty, and
 * each GetMessageList call returns a new empty list.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
  public class NullLog : ILog
  {
    public string LogPath
    {
      get { return null; }
    }

    public void TraceMsg(LogEventType logType, string fmt, params object[] args)
    {

    }

    public void TraceMsg(LogEventType logType, Exception e, string fmt, params object[] args)
    {

    }

    public string GetHtmlLog()
    {
      return string.Empty;
    }

    public string GetPlainTextLog()
    {
      return string.Empty;
    }

    public List<LogItem> GetMessageList()
    {
      return new List<LogItem>();
    }
  }
}
