/*
 * Opens a file exclusively with FileShare.None and retries every 500 ms while the open fails with
 * an access or I/O error. Once the timeout budget is spent, it throws the TimeoutException from
 * this namespace, carrying the last error message and the current principal's name.
 */
using System;
using System.IO;
using System.Threading;
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.Common.IO
{
    public class File
    {
        public static FileStream OpenLocked(string path, FileMode mode, FileAccess access, int msTimeout)
        {
            return OpenLocked(path, mode, access, msTimeout, true);
        }
        public static FileStream OpenLocked(string path, FileMode mode, FileAccess access, int msTimeout, bool verifyExists)
        {
            FileStream stream = null;

            // A missing file is reported at once only for FileMode.Open. Otherwise the resulting
            // FileNotFoundException, being an IOException, would be retried until the timeout.
            if (verifyExists && mode == FileMode.Open)
            {
                if (!System.IO.File.Exists(path))
                {
                    throw new FileNotFoundException("File not found: " + path, path);
                }
            }

            while (true)
            {
                try
                {
                    stream = new FileStream(path, mode, access, FileShare.None);
                    return stream;
                }
                catch (UnauthorizedAccessException ue)
                {
                    // Wait 500 ms and try again
                    Thread.Sleep(500);
                    // Each failure costs 500 ms of budget. A timeout of 1200 leaves 700, then 200,
                    // then -300, so the third failure throws after about 1.5 seconds; a timeout of
                    // 0 still gets one attempt and one wait.
                    if ((msTimeout = msTimeout - 500) <= 0)
                    {
                        // This resolves to PRIVITIA.Welfare.Common.IO.TimeoutException, so
                        // catching System.TimeoutException does not catch it.
                        throw new TimeoutException(ue.Message + " Current user: " + Thread.CurrentPrincipal.Identity.Name);
                    }
                }
                catch (IOException ex)
                {
                    // Wait 500 ms and try again
                    Thread.Sleep(500);
                    if ((msTimeout = msTimeout - 500) <= 0)
                    {
                        throw new TimeoutException(ex.Message + " Current user: " + Thread.CurrentPrincipal.Identity.Name);
                    }
                }
            }

        }

    }
}
