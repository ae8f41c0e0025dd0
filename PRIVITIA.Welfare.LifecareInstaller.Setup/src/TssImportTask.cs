/*
 * Parses a TSS import script into commands, runs them through ImportEngine, and appends each
 * returned status to a log file. ImportFile reads the script from disk and passes the file's
 * directory as the base path. It wraps any failure, including those raised inside ImportScript, in
 * an ActionException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using ImportEngine = PRIVITIA.Welfare.Common.TSS.ImportEngine;


namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    class TssImportTask : ITssImportTask
    {
        public void ImportFile(string path, string logPath)
        {

            // Falls back to "." when DirectoryName is null.
            var fileDirectory = new FileInfo(path).DirectoryName ?? ".";

            try
            {
                var fileContent = File.ReadAllText(path, Encoding.GetEncoding("LATIN1"));
                ImportScript(fileContent, logPath, fileDirectory);
            }
            catch (Exception ex)
            {
                throw new ActionException(string.Format("failed to import TSS script: {0}", path), ex);
            }
        }


        public void ImportScript(string script, string logPath, string basePath)
        {

            // Splitting on '\n' and trimming the end of each line removes the trailing '\r' of
            // CRLF files, along with any trailing whitespace.
            var importCommands = ImportEngine.Parse(script.Split('\n').Select(c => c.TrimEnd()).ToArray(), basePath);
            Import(importCommands, logPath);
        }

        private static void Import(ImportEngine.ImportCommands importCommands, string logPath)
        {
            StreamWriter logFileWriter;
            try
            {
                // Opens the log in append mode, so repeated imports add to the same log file.
                logFileWriter = new StreamWriter(logPath, true, Encoding.Default);
            }
            catch (Exception exception)
            {
                throw new ActionException(string.Format("failed to create TSS import log file: {0}", logPath), exception);
            }
            using (logFileWriter)
            {
                try
                {
                    var statuses = ImportEngine.Import(null, importCommands);

                    foreach (var status in statuses)
                    {
                        if (status.Output != null)
                        {
                            logFileWriter.WriteLine("{0} {1}", status.Output, status.Description);
                        }
                        // A status whose Code equals int.MaxValue writes no code line. Any other
                        // status writes "code = command description", the form
                        // TssImportLogAnalyzer searches for.
                        if (status.Code != int.MaxValue)
                        {
                            logFileWriter.WriteLine("{0} = {1} {2}", status.Code, status.Command, status.Description);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // The message is logged before the rethrow, and the using block still closes
                    // the writer.
                    logFileWriter.WriteLine("{0}", ex.Message);
                    throw;
                }
            }
        }
        //TSS domains must be preceeded with an @
        public static string GetTssDomainWithAtCharacter(string domain)
        {
            // A null or empty domain yields an empty string rather than a lone "@".
            return (!string.IsNullOrEmpty(domain)) ? "@" + domain : string.Empty;
        }
    }
}
