/*
 * Yields the non-empty STATUS values of the KJ1P0PRO rows whose product code is KJ1 and whose
 * function is DATAURVAL, reading them from the install context's database.
 */
using PRIVITIA.Welfare.Common.Diagnostics;
using WE.Deploy.Entities;
using WE.Deploy.Interfaces;
using System.Collections.Generic;
using System.Data;
using PRIVITIA.Welfare.Common.Data;
using WE.Deploy.DAL;

namespace WE.Deploy.Extensions
{
    public class DatabaseInstallerExtentionEdu
    {
        /// <summary>
        /// This is an iterator, so the query runs only when the result is enumerated, and the
        /// reader stays open until enumeration ends or is disposed.
        /// </summary>
        public IEnumerable<string> GetDataselectionScripts(DatabaseInstallContext context, ILicenseFile license)
        {
            using (var result = context.Database.ExecuteReader(CommandType.Text, "SELECT FUNKTION, STATUS FROM KJ1P0PRO WHERE PRODKOD = 'KJ1' and FUNKTION = 'DATAURVAL'"))
            {
                while (result.Read())
                {
                    // The cast expects STATUS to hold a string value; empty strings are filtered
                    // out below instead of yielded.
                    var dataSelectionPrm = ((string)result["STATUS"]);
                    if (!string.IsNullOrEmpty(dataSelectionPrm))
                    {
                        yield return dataSelectionPrm;
                    }
                }
            }
        }

    }


}
