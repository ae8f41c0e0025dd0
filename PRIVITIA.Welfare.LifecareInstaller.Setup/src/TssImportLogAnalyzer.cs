/*
 * Scans a TSS import log line by line for the first sign of failure. It returns true with an empty
 * message when none is found, and false with the collected text otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class TssImportLogAnalyzer
    {
        public static bool AnalyzeLog(StreamReader logfileStream, out string errorMessage)
        {
            var connectionErrors = new[] { "0 = Connect(", "0 = ActivateRole(" };
            var stringBuilder = new StringBuilder();
            while (logfileStream.Peek() >= 0)
            {
                var line = logfileStream.ReadLine();
                if (!line.IsNullOrEmpty())
                {
                    // A line containing "0 = Connect(" or "0 = ActivateRole(" matches the "code =
                    // command description" form that TssImportTask writes. That line, plus the
                    // next one if there is one, becomes the message and scanning stops.
                    if (connectionErrors.Any(error => line.IndexOf(error, StringComparison.Ordinal) > -1))
                    {
                        stringBuilder.Append(line);
                        if (logfileStream.Peek() < 0) break;
                        stringBuilder.Append(Environment.NewLine);
                        stringBuilder.Append(logfileStream.ReadLine());
                        break;
                    }
                    // Any line containing this status text produces a fixed rerun message instead,
                    // and scanning stops.
                    if (line.IndexOf("Status(1, 47, ", StringComparison.Ordinal) > -1)
                    {
                        stringBuilder.Append("All TSS objects not updated, possibly due to user intervention. The update should be rerun.");
                        break;
                    }
                }
            }
            errorMessage = stringBuilder.ToString();
            return errorMessage.IsNullOrEmpty();
        }
    }
}
