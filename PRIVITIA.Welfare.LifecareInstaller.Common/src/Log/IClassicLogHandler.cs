/*
 * Month-keyed classic log items: read as column-to-value rows, delete, export to a directory with
 * an optional delete, and cancel.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
    public interface IClassicLogHandler
    {
        List<Dictionary<string, object>> GetItems(string month);

        void DeleteItems(string month);

        int Export(string lastMonth, string exportDirectory, bool delete);

        void Cancel();
    }
}
