/*
 * Exports a Pcc log table month by month into CSV files through ClassicLogHandlerBase, optionally
 * deleting exported months. The table is addressed as Database.Schema.LogTable from
 * PccLogInformation. Rows are matched on the text column DATUM, whose first six characters are
 * yyyyMM, and sorted by DATUM then KLOCKSLAG. GetFirstMonth expects an already open connection;
 * the other queries open their own, and every query closes the connection afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
  public class PccLogHandler : ClassicLogHandlerBase, IClassicLogHandler
  {
    private const int CommandTimeout = 120; //Seconds
    private readonly PccLogInformation _logInformation;
    private readonly ISqlConnectionManager _sqlConnectionManager;

    protected override string Domain { get; }

    /// <summary>
    /// The product code becomes the middle part of each export file name, for example
    /// "2024-03.&lt;ProductCode&gt;.csv".
    /// </summary>
    protected override string LogName => _logInformation.ProductCode;

    public PccLogHandler(ISqlConnectionManager sqlConnectionManager, PccLogInformation logInformation, 
      string domain, string exportSeparator, Action<int, int> onExportStatusChange = null)
      : base(onExportStatusChange, exportSeparator)
    {
      _sqlConnectionManager = sqlConnectionManager;
      _logInformation = logInformation;
      Domain = domain;
    }

    protected override string GetFirstMonth(string lastMonth)
    {
      var firstItem = GetFirstItem(lastMonth);
      if (firstItem != null)
        return GetMonthFromItem(firstItem);
      return null;
    }

    private Dictionary<string, object> GetFirstItem(string lastMonth)
    {
      this.EnsureOpen();
      List<Dictionary<string, object>> result;
      try
      {
        // Compares DATUM as text against lastMonth plus "31". For example, "202403" gives
        // "20240331", which includes every day of March. Rows with an empty DATUM are skipped.
        result = _sqlConnectionManager.ExecuteReader(@"SELECT TOP 1 * FROM " + _logInformation.Database + "." + _logInformation.Schema + "." + _logInformation.LogTable + " WHERE DATUM <= '" + lastMonth + "31' AND DATUM <> '' ORDER BY DATUM, KLOCKSLAG;", CommandTimeout).ToList();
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
      this.Open();
      try
      {
        // The prefix pattern "202403%" matches every DATUM that starts with the month, whatever
        // day follows.
        return
        _sqlConnectionManager.ExecuteReader(@"SELECT * FROM " + _logInformation.Database + "." + _logInformation.Schema + "." + _logInformation.LogTable + " WHERE DATUM LIKE '" + month + "%' ORDER BY DATUM, KLOCKSLAG;", CommandTimeout).ToList();
      }
      finally
      {
        this.Close();
      }
    }

    public override void DeleteItems(string month)
    {
      this.Open();
      try
      {
        // Deletes only the given month, unlike ActivityLogHandler, which deletes everything before
        // the next month.
        _sqlConnectionManager.ExecuteNonQuery(@"DELETE FROM " + _logInformation.Database + "." + _logInformation.Schema + "." + _logInformation.LogTable + " WHERE DATUM LIKE '" + month + "%';", CommandTimeout);
      }
      finally
      {
        this.Close();
      }
    }

    private static string GetMonthFromItem(IReadOnlyDictionary<string, object> item)
    {
      if (!item.ContainsKey("DATUM"))
        throw new Exception("Invalid data format");

      // The cast requires DATUM to be a string; any other type throws InvalidCastException.
      var dateTxt = (string)item["DATUM"];
      if (string.IsNullOrWhiteSpace(dateTxt) || dateTxt.Length < 6)
        throw new Exception("Invalid data format");

      return dateTxt.Substring(0, 6); // YYYYMM
    }

    private void EnsureOpen()
    {
      if(_sqlConnectionManager.State != System.Data.ConnectionState.Open)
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
