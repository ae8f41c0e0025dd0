/*
 * Exports the log kept by a SecurityService month by month through ClassicLogHandlerBase. Each
 * entry is mapped to a row with six fixed keys. Finding the first month means probing months one
 * by one from January 1990 onward. Failures from the service are rethrown with the service's
 * domain in the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.TSS;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
  public class TssLogHandler : ClassicLogHandlerBase, IClassicLogHandler
  {
    private readonly SecurityService _securityService;

    protected override string Domain => _securityService.Domain;

    protected override string LogName
    {
      get { return "TSS"; }
    }
    
    public TssLogHandler(SecurityService securityService, string exportSeparator, Action<int, int> onExportStatusChange = null) 
      : base(onExportStatusChange, exportSeparator)
    {
      _securityService = securityService;
    }

    protected override string GetFirstMonth(string lastMonth)
    {
      // The scan starts at "199001" and calls GetItems for each month until one has entries. For
      // example, if the oldest entries are from 2005, 192 empty months are fetched first. Cancel
      // can stop the scan between months.
      var month = new DateTime(1990, 1, 1).ToString("yyyyMM");

      while (ShouldExport(month, lastMonth))
      {
        CheckIfCancelled();

        var items = GetItems(month);

        if (items.Any())
          return month;

        month = GetNextMonth(month);
      }

      return null;
    }

    public override List<Dictionary<string, object>> GetItems(string month)
    {
        try
        {
          // These six values become the exported CSV columns.
          var items = _securityService.GetLogItems(month).Select(logItem => new Dictionary<string, object>
          {
              { "USER", logItem.User },
              { "ROLE", logItem.Role },
              { "WORKSTATION", logItem.Workstation },
              { "TIME", logItem.Time },
              { "TEXT", logItem.Text },
              { "TYPE", logItem.Type }
          });
          return items.ToList();
        }
        catch (Exception e)
        {
          throw new Exception("Couldn't get log items from " + _securityService.Domain, e);
        }
    }

    public override void DeleteItems(string month)
    {
      try
      {
        _securityService.DeleteLog(month);
      }
      catch (Exception e)
      {
        throw new Exception("Couldn't delete log items from " + _securityService.Domain, e);
      }
    }
  }
}
