/*
 * Exports the ActivityLogs table month by month into CSV files through ClassicLogHandlerBase, and
 * can delete what it exported. Rows are selected by their LogTime column. GetItems and DeleteItems
 * open and close the connection themselves. GetFirstMonth expects the caller to have opened it
 * already, and closes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
  public class ActivityLogHandler : ClassicLogHandlerBase, IClassicLogHandler
  {
    private readonly ISqlConnectionManager _sqlConnectionManager;
    private const int CommandTimeout = 120; //Seconds
    private readonly string _logName;

    public ActivityLogHandler(ISqlConnectionManager sqlConnectionManager, string LogName, string exportSeparator, Action<int, int> onExportStatusChange = null) 
      : base (onExportStatusChange, exportSeparator)
    {
      _sqlConnectionManager = sqlConnectionManager;
      _logName = LogName;
    }

    protected override string Domain
    {
      // A null Domain leaves the domain part of WriteLog's error message empty.
      get { return null; }
    }

    protected override string LogName
    {
      get { return _logName; }
    }

    protected override string GetFirstMonth(string lastMonth)
    {
      var firstItem = GetFirstItem(lastMonth);
      if (firstItem != null)
        return GetMonthFromItem(firstItem);
      return null;
    }

    /// <summary>
    /// Returns the oldest row before the month after lastMonth, or null if there is none. For
    /// example, "202403" gives the bound 2024-04-01 00:00:00.000, so any row up to the end of March
    /// 2024 can be the first.
    /// </summary>
    private Dictionary<string, object> GetFirstItem(string lastMonth)
    {
      DateTime dtMonth = DateTime.ParseExact(lastMonth, "yyyyMM", null);
      dtMonth = dtMonth.AddMonths(1);
      var sMonth = dtMonth.ToString("yyyy-MM-dd HH:mm:ss.fff");

      // Throws unless the connection is already open. The finally block still closes it, so a
      // later GetItems must reopen it.
      this.EnsureOpen();
      List<Dictionary<string, object>> result;
      try
      {
        result = _sqlConnectionManager.ExecuteReader(@"SELECT TOP 1 * FROM ActivityLogs WHERE LogTime < '" + sMonth + "'  ORDER BY LogTime", CommandTimeout).ToList();
      }
      finally
      {
        this.Close();
      }
      if (result.Any())
        return result.First();
      else
        return null;
    }

    public override List<Dictionary<string, object>> GetItems(string month)
    {

      // The half-open range runs from the first instant of the month to the first instant of the
      // next month. For example, "202403" selects rows where 2024-03-01 <= LogTime < 2024-04-01.
      DateTime dtMonth = DateTime.ParseExact(month, "yyyyMM", null);
      var sFirst = dtMonth.ToString("yyyy-MM-dd HH:mm:ss.fff");
      dtMonth = dtMonth.AddMonths(1);
      var sMonth = dtMonth.ToString("yyyy-MM-dd HH:mm:ss.fff");

      this.Open();
      List<Dictionary<string, object>> result;
      try
      {
        result = _sqlConnectionManager.ExecuteReader(@"SELECT * FROM ActivityLogs WHERE LogTime >= @first AND LogTime < @month ORDER BY LogTime", new Dictionary<string, object> { { "@first", sFirst }, { "@month", sMonth } }, CommandTimeout).ToList();
      }
      finally
      {
        this.Close();
      }
      return result;
    }

    public override void DeleteItems(string month)
    {
      DateTime dtMonth = DateTime.ParseExact(month, "yyyyMM", null);
      dtMonth = dtMonth.AddMonths(1);
      var sMonth = dtMonth.ToString("yyyy-MM-dd HH:mm:ss.fff");

      this.Open();
      try
      {
        // Removes every row before the next month, not just this month. Because Export walks
        // months in ascending order, the earlier months are already gone at that point.
        _sqlConnectionManager.ExecuteNonQuery(@"DELETE FROM ActivityLogs WHERE LogTime < '" + sMonth + "'", CommandTimeout);
      }
      finally
      {
        this.Close();
      }
    }

    /// <summary>
    /// LogTime may come back as a DateTime or as text. Text must match one of the two formats, with
    /// or without fractional seconds.
    /// </summary>
    private static string GetMonthFromItem(IReadOnlyDictionary<string, object> item)
    {
      if (!item.ContainsKey("LogTime"))
        throw new Exception("Invalid data format");

      if (item["LogTime"] is DateTime)
        return ((DateTime)item["LogTime"]).ToString("yyyyMM");

      var timeTxt = item["LogTime"].ToString();
      if (string.IsNullOrWhiteSpace(timeTxt) || timeTxt.Length < 6)
        throw new Exception("Invalid data format");

      var time = DateTime.ParseExact(timeTxt, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF" }, null, DateTimeStyles.None);
      // The first six characters of "yyyyMMdd HHmmss" are yyyyMM. For example, 2024-03-05 09:07:03
      // gives "202403".
      return time.ToString("yyyyMMdd HHmmss").Substring(0, 6);
    }

    private void EnsureOpen()
    {
      if (_sqlConnectionManager.State != ConnectionState.Open)
        throw new Exception("sql connection is not open!");
    }

    private void Open()
    {
      if (!_sqlConnectionManager.Open())
        throw new Exception("Couldn't open sql connection!");
    }

    private void Close()
    {
      if (!_sqlConnectionManager.Close())
        throw new Exception("Couldn't close sql connection!");
    }
  }
}
