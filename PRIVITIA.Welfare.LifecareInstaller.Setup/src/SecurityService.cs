/*
 * Drives the tss.exe server and its repair tools for the installer. It starts one shared tss.exe
 * in exclusive mode and polls its default port until it accepts connections. It checks whether a
 * domain exists, as an element in tss.conf for SQL Server or otherwise as a folder of kzs data
 * files, and runs one-shot setup, repair and migration commands. The database type given to the
 * constructor picks the branch in each of these. One-shot commands go through
 * RunProcessRedirectStd, which blocks until exit and throws on a non-zero exit code, so their bool
 * result is true whenever they return. The long-running process sits in a static field shared by
 * every instance, so Stop and IsRunning act on whichever instance started it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;

using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class SecurityService
    {
        private readonly string _tssDatabaseType;
        private readonly ILog _log;
        /// <summary>
        /// Static, so a process started by any instance is seen by all of them; null means none was
        /// started or it has been stopped.
        /// </summary>
        private static Process _tssProcess;
        private readonly string _installDir;
        private readonly string _m3ServerDir;

        public SecurityService(string installDir, string tssDatabaseType, ILog log)
        {
            this._tssDatabaseType = tssDatabaseType;
            this._log = log;
            // Both directories end with a backslash because later code builds paths by plain
            // concatenation, such as _m3ServerDir + domain and workingDir + executable.
            this._installDir = installDir.EnsureEndsWith('\\');
            this._m3ServerDir = Path.Combine(_installDir, "M3Server").EnsureEndsWith('\\');
        }

        public void StartExclusiveMode(string userName)
        {
            // If a process is already held, nothing is started and there is no wait, so a second
            // call with another user name keeps the first user's session.
            if (!IsRunning())
            {
                RunProcess(_m3ServerDir, @"tss.exe",
                    string.Format(" -exclusive {0}", userName));
                Wait(PRIVITIA.Welfare.Common.TSS.SecurityService.DefaultPort);
            }
        }

        /// <summary>
        /// Polls localhost every 100 ms, up to 100 times, which is roughly ten seconds of sleep
        /// plus connect time. The first connection that succeeds is closed at once and ends the
        /// loop. Only the failure on the last try (idx 99) escapes, wrapped with its message.
        /// </summary>
        private static void Wait(int port)
        {
            for (int idx = 0; idx < 100; idx++)
            {
                Thread.Sleep(100);

                try
                {
                    using (var tcpClient = new TcpClientIp46("localhost", port))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    if (idx == 99)
                    {
                        throw new Exception("Waiting for TSS to accept connection on localhost failed due to: " + e.Message);
                    }
                }
            }
        }

        public static void Stop()
        {
            if (IsRunning())
            {
                _tssProcess.Kill();
                // Clearing the field lets a later StartExclusiveMode start a fresh process.
                _tssProcess = null;
                System.Threading.Thread.Sleep(1000);
            }

        }

        public static bool IsRunning()
        {
            // Tests only the static field and does not query the operating system, so a process
            // that exited by itself still counts as running.
            return _tssProcess != null;
        }

        public bool IsDomainExisting(string domain)
        {
            // Any type other than "sqlserver" (case-insensitive) takes the file-based check.
            if (_tssDatabaseType.Equals("sqlserver", StringComparison.CurrentCultureIgnoreCase))
            {
                return IsDomainExistingSqlServer(domain);
            }

            return IsDomainExistingCodebase(domain);
        }

        private bool IsDomainExistingSqlServer(string domain)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(_m3ServerDir, @"Configuration\tss.conf"));
            // The domain name is used as an XPath element name, so domain D1 is found only if
            // tss.conf has an element at //tss/database/domains/D1.
            var node = doc.SelectSingleNode("//tss/database/domains/" + domain);
            return node != null;
        }

        public bool IsDomainExistingCodebase(string domain)
        {
            // An empty domain maps to ".", so the check runs on the server directory itself.
            if (domain == "")
            {
                domain = ".";
            }

            var dir = new DirectoryInfo(_m3ServerDir + domain);
            if (!dir.Exists)
            {
                return false;
            }

            FileInfo[] dbfFiles = dir.GetFiles("kzs*.dbf");
            FileInfo[] cdxFiles = dir.GetFiles("kzs*.cdx");

            // A complete domain has exactly six kzs*.dbf and six kzs*.cdx files. Six and six gives
            // true, zero and zero gives false, and any other mix, such as 6 and 5, throws with
            // both counts.
            if (dbfFiles.Length == 6 && cdxFiles.Length == 6)
            {
                return true;
            }
            else if (dbfFiles.Length == 0 && cdxFiles.Length == 0)
            {
                return false;
            }
            else
            {
                throw new Exception(string.Format("Domain {0} seems to be malformatted" + Environment.NewLine
                                                  + "{1} dbf files found, expected 6. {2} cdx files found, expected 6.", domain, dbfFiles.Length, cdxFiles.Length));
            }
        }

        public bool CreateOrUpdateDatabase(string domain, string sqlSource, string sqlAdminUser, string sqlAdminPassword)
        {
            try
            {
                //run setup
                string parameters = "-setup \"" + EscapeQuoted(domain) + "\"";

                // Each value goes through EscapeQuoted inside double quotes, so spaces, quotes or
                // trailing backslashes still reach tss.exe as one argument. The SQL options are
                // added only for the sqlserver type.
                if (_tssDatabaseType.Equals("sqlserver", StringComparison.InvariantCultureIgnoreCase))
                {
                    parameters += " -sqlsource \"" + EscapeQuoted(sqlSource)
                        + "\" -sqladminuser \"" + EscapeQuoted(sqlAdminUser) + "\" -sqladminpassword \"" + EscapeQuoted(sqlAdminPassword) + "\"";
                }

                return RunProcessRedirectStd(_m3ServerDir, @"tss.exe", parameters);
            }
            catch (Exception exception)
            {
                throw new Exception("CreateDomain process ended with exception!", exception);
            }
        }

        public bool RepairDomain(string domain)
        {
            try
            {
                if (_tssDatabaseType.Equals("sqlserver", StringComparison.InvariantCultureIgnoreCase))
                {
                    string repairProgram = "PRIVITIA.Welfare.Common.TssRepairSql.exe";
                    string repairDir = Path.Combine(this._installDir, @"Applications\PRIVITIA.Welfare.Common.TssRepairSql\");
                    string parameters = "--command repair --domain \"" + EscapeQuoted(domain) + "\"";
                    // When the SQL repair tool is not installed, the repair is skipped and
                    // reported as success, with only a verbose log entry.
                    if (!File.Exists(Path.Combine(repairDir, repairProgram)))
                    {
                        _log.TraceMsg(LogEventType.Verbose, "Skipping repair, TSS repair tool is not installed!");
                        return true;
                    }

                    // This is the only call that asks RunProcessRedirectStd to log the exit code
                    // and standard output on success.
                    return RunProcessRedirectStd(repairDir, repairProgram, parameters, log: true);
                }
                else
                {
                    return RunProcessRedirectStd(_m3ServerDir, @"tssrepair.exe", @"-Q -r " + domain);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("RepairDomain process ended with exception!", exception);
            }
        }

        public bool RepairUsers(string domain)
        {
            try
            {
                if (_tssDatabaseType.Equals("sqlserver", StringComparison.InvariantCultureIgnoreCase))
                {
                    // For SQL Server there is no user repair step, so it reports success without
                    // running anything.
                    return true;
                }
                else
                {
                    // Same tool as the file-based RepairDomain, with -b in place of -r.
                    return RunProcessRedirectStd(_m3ServerDir, @"tssrepair.exe", @"-Q -b " + domain);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("RepairUsers process ended with exception!", exception);
            }
        }

        /// <summary>
        /// Escapes a value for use between double quotes under the Windows command-line parsing
        /// rules. Backslashes stay as typed unless they come before a quote; there each is doubled
        /// and one more escapes the quote. For example, a\"b becomes a\\\"b, and C:\dir\ becomes
        /// C:\dir\\. Null and empty are returned unchanged, and the callers' concatenation then
        /// gives an empty quoted argument.
        /// </summary>
        private static string EscapeQuoted(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var escaped = new StringBuilder();
            // Backslashes are counted rather than written at once because how many to emit depends
            // on the next character that is not a backslash.
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                }
                else if (ch == '"')
                {
                    escaped.Append('\\', backslashes * 2 + 1);
                    escaped.Append('"');
                    backslashes = 0;
                }
                else
                {
                    escaped.Append('\\', backslashes);
                    escaped.Append(ch);
                    backslashes = 0;
                }
            }

            // Doubling the trailing run keeps the caller's closing quote from being read as
            // escaped.
            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }

        /// <summary>
        /// Runs an executable from workingDir, captures standard output and error line by line, and
        /// blocks until it exits. The file name is quoted so paths with spaces work, and workingDir
        /// must end with a backslash. It never returns false: exit code 0 gives true, and anything
        /// else throws with the exit code, stdout and stderr in the message.
        /// </summary>
        private bool RunProcessRedirectStd(string workingDir, string executable, string arguments, bool log = false)
        {
            using (Process process = new Process())
            {
                StringBuilder processStdout = new StringBuilder();
                StringBuilder processStderr = new StringBuilder();
                // An empty or "." directory leaves the working directory unset, so the current one
                // is used.
                if (!string.IsNullOrEmpty(workingDir) && workingDir != ".")
                {
                    process.StartInfo.WorkingDirectory = workingDir;
                }

                process.StartInfo.FileName = @"""" + workingDir + executable + @"""";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.Arguments = arguments;

                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                // Reading both streams asynchronously keeps the child from blocking on a full pipe
                // while this method waits for it to exit.
                process.OutputDataReceived += (sendingProcess, outLine) =>
                                                          {
                                                              DataHandler(processStdout, outLine);
                                                          };
                process.ErrorDataReceived += (sendingProcess, errLine) =>
                                                          {
                                                              DataHandler(processStderr, errLine);
                                                          };

                process.Start();

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // The parameterless WaitForExit also waits for the redirected streams to end, so
                // both builders are complete when read below.
                process.WaitForExit();

                string message = "Process.ExitCode: " + process.ExitCode.ToString() + "\r\n";
                message += "Process.StdOut:" + processStdout?.ToString();
                // Standard error appears only in the failure message and is dropped on success.
                if (process.ExitCode != 0)
                {
                    message += "Process.StdErr:" + processStderr?.ToString() + "\r\n";

                    throw new Exception(message);
                }

                if(log)
                {
                    _log.TraceMsg(LogEventType.Verbose, message);
                }

                return true;
            }
        }

        /// <summary>
        /// Runs on the process's reader threads, and stdout and stderr events can overlap, so each
        /// builder is locked while a line is appended. Empty lines and the null that marks end of
        /// stream are skipped. Each kept line is written as a newline plus a two-space indent.
        /// </summary>
        static void DataHandler(StringBuilder output, DataReceivedEventArgs outLine)
        {
            if (!string.IsNullOrEmpty(outLine.Data))
            {
                lock (output)
                {
                    output.AppendFormat("{0}", Environment.NewLine);
                    output.AppendFormat("  {0}", outLine.Data);
                }
            }
        }

        /// <summary>
        /// Starts the long-running process without redirecting its output and keeps it in the
        /// static field. It returns at once if a process is already held. If Start throws, the
        /// field is reset to null so a later call can retry, and the error is rethrown wrapped with
        /// the type name.
        /// </summary>
        private void RunProcess(string workingDir, string executable, string arguments)
        {
            if (_tssProcess != null)
            {
                return;
            }
            else
            {
                _tssProcess = new Process();
            }

            try
            {
                _tssProcess.StartInfo.FileName = workingDir + executable;
                _tssProcess.StartInfo.CreateNoWindow = true;
                _tssProcess.StartInfo.Arguments = arguments;
                _tssProcess.StartInfo.UseShellExecute = false;
                _tssProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                _tssProcess.Start();
            }
            catch (Exception exception)
            {
                _tssProcess = null;
                throw new Exception(string.Format("Exception in {0} RunProcess", this.GetType()), exception);
            }
        }

        public bool MigrateDomainToSqlServer(string domain)
        {
            try
            {
                // Runs tss.exe once with -dbasetosql for the domain; like the other one-shot
                // commands it blocks until exit and either returns true or throws.
                string parameters = " -dbasetosql " + domain + " -dbasetosqlconfig abcdo";

                //run migration
                return RunProcessRedirectStd(_m3ServerDir, @"tss.exe", parameters);
            }
            catch (Exception exception)
            {
                throw new Exception("CreateDomain process ended with exception!", exception);
            }
        }
    }
}
