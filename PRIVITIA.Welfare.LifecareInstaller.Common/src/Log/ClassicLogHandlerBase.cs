/*
 * Drives a month-by-month export of a log into CSV files, with optional deletion after each month.
 * Subclasses supply the data source through GetFirstMonth, GetItems and DeleteItems, which all
 * take yyyyMM strings. Export starts at GetFirstMonth and steps one month at a time up to
 * lastMonth. It writes one file per non-empty month and reports progress through the optional
 * callback. Cancel sets a flag that is checked between steps; Export turns it into an early return
 * and always resets it on the way out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
  public abstract class ClassicLogHandlerBase
  {
    private readonly Action<int, int> _onExportStatusChange;
    private readonly CancelHandler _cancelHandler;

    protected abstract string Domain { get; }
    protected abstract string LogName { get; }
    private readonly string _exportSeparator;
    protected abstract string GetFirstMonth(string lastMonth);
    public abstract List<Dictionary<string, object>> GetItems(string month);
    public abstract void DeleteItems(string month);

    protected ClassicLogHandlerBase(Action<int, int> onExportStatusChange, string exportSeparator)
    {
      _cancelHandler = new CancelHandler();
      _onExportStatusChange = onExportStatusChange;
      _exportSeparator = exportSeparator;
    }

    public void Cancel()
    {
      _cancelHandler.Cancel();
    }

    protected void CheckIfCancelled()
    {
      if (_cancelHandler.IsCancelled())
        throw new OperationCanceledException();
    }

    /// <summary>
    /// Returns the number of rows written. After a cancel it returns the rows counted so far.
    /// Exceptions other than cancellation propagate.
    /// </summary>
    public int Export(string lastMonth, string exportDirectory, bool delete)
    {
      ValidateMonth(lastMonth);

      int count = 0;

      try
      {
        CheckIfCancelled();

        var month = GetFirstMonth(lastMonth);
        // Without a first month there is nothing older than lastMonth, so nothing is exported.
        if (string.IsNullOrWhiteSpace(month))
          return count;

        // Plain string comparison orders correctly because every month is exactly six digits,
        // yyyyMM.
        while (ShouldExport(month, lastMonth))
        {
          CheckIfCancelled();
          SetStatus(month);

          var items = GetItems(month);

          if (items.Any())
          {
            CheckIfCancelled();
            count += items.Count;

            WriteLog(items, exportDirectory, month);

            CheckIfCancelled();
            if (delete)
              DeleteItems(month);
          }

          month = GetNextMonth(month);
        }

        return count;
      }
      catch (OperationCanceledException)
      {
        return count;
      }
      finally
      {
        _cancelHandler.Reset();
      }
    }

    protected void WriteLog(IEnumerable<Dictionary<string, object>> items, string exportDirectory, string month)
    {
      CreateFolderIfNeeded(exportDirectory);
      // For example, month "202403" with LogName "TSS" gives "2024-03.TSS.csv". If that file
      // exists, the names "2024-03.TSS(1).csv", "(2)" and so on are tried until one is free.
      var filename = month.Substring(0, 4) + "-" + month.Substring(4, 2);
      string exportFile = Path.Combine(exportDirectory, filename + "." + LogName + ".csv");
      int i = 0;

      while (File.Exists(exportFile))
      {
        i++;
        exportFile = Path.Combine(exportDirectory, string.Format("{0}.{1}({2}).csv", filename, LogName, i));
      }

      try
      {
        using (StreamWriter sw = new StreamWriter(File.Open(exportFile, FileMode.Create), Encoding.Default))
        {
          foreach (var dbRow in items)
          {
            // Every value, including the last, is followed by the separator. No header row is
            // written, and null values become empty text.
            var line = dbRow.Aggregate(string.Empty, (current, columns) => current + string.Format("{0}", columns.Value) + _exportSeparator);
            sw.WriteLine(line);
          }
        }
      }
      catch (Exception e)
      {
        throw new Exception("Couldn't write tss log for " + Domain, e);
      }
    }

    protected static void ValidateMonth(string lastMonth)
    {
      int m;
      // Checks only for six characters that parse as an integer.
      if (string.IsNullOrWhiteSpace(lastMonth) || lastMonth.Length != 6 || !int.TryParse(lastMonth, out m))
        throw new Exception("Invalid lastMonth variable (yyyyMM)");
    }

    protected static string GetNextMonth(string month)
    {
      // For example, "202412" becomes 2024-12-01, and adding one month gives "202501".
      DateTime dt = DateTime.ParseExact(month + "01", "yyyyMMdd", CultureInfo.InvariantCulture);
      return dt.AddMonths(1).ToString("yyyyMM");
    }

    protected static bool ShouldExport(string month, string lastMonth)
    {
      return string.Compare(month, lastMonth, StringComparison.InvariantCultureIgnoreCase) <= 0;
    }

    private static void CreateFolderIfNeeded(string path)
    {
      if (!Directory.Exists(path)) 
        Directory.CreateDirectory(path);
    }

    private void SetStatus(string month)
    {
      if (_onExportStatusChange == null)
        return;
      // The callback receives the year and the month number, for example (2024, 3) for "202403".
      var year = int.Parse(month.Substring(0, 4));
      var imonth = int.Parse(month.Substring(4, 2));
      _onExportStatusChange(year, imonth);
    }
  }
}
