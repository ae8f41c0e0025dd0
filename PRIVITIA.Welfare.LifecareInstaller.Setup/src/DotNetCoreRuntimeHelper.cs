/*
 * Finds the installed .NET runtimes on the machine and checks IIS for the ASP.NET Core module.
 * GetRuntimeVersions drives a hidden cmd.exe session and collects its output through DataHandler
 * into a shared buffer. It then pulls version numbers out of that buffer with a regular
 * expression. HasDotNetCoreModule reads the IIS global modules list through
 * Microsoft.Web.Administration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using Microsoft.Web.Administration;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class DotNetCoreRuntimeHelper : IDotNetCoreRuntimeHelper
    {
        public string ModuleName => "AspNetCoreModuleV2";

        /// <summary>
        /// Shared between GetRuntimeVersions, which clears and reads it, and DataHandler, which
        /// appends process output to it under a lock.
        /// </summary>
        private readonly StringBuilder _consoleOutput = new StringBuilder();

        /// <summary>
        /// Get a list with available runtime versions installed on the system.
        /// This method runs the dotnet commands to retrieve the available versions.
        /// </summary>
        public List<string> GetRuntimeVersions(bool hostingRuntime)
        {
            _consoleOutput.Clear();
            // cmd.exe is started first and then fed the dotnet command and exit; WaitForExit
            // blocks until exit is processed, so the buffer is complete before parsing starts.
            var commandProcess = new HeadlessCliProcess("cmd.exe", String.Empty);
            commandProcess.Start();
            var commandWriter = commandProcess.Communicate(DataHandler);
            commandWriter.WriteLine("dotnet --list-runtimes");
            commandWriter.WriteLine("exit");
            commandProcess.WaitForExit();

            var versions = new List<string>();
            if (_consoleOutput.Length > 0)
            {
                using (var reader = new StringReader(_consoleOutput.ToString()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // hostingRuntime selects the Microsoft.AspNetCore.App lines instead of
                        // Microsoft.NETCore.App. A line must end in a bracketed path and carry
                        // exactly three dot-separated numbers, so versions with a suffix after the
                        // third number are not returned.
                        var versionPattern = hostingRuntime
                            ? "^Microsoft.AspNetCore.App ([0-9]+\\.[0-9]+\\.[0-9]+) \\[.*\\]$"
                            : "^Microsoft.NETCore.App ([0-9]+\\.[0-9]+\\.[0-9]+) \\[.*\\]$";
                        // The 10-second timeout bounds each match attempt on a line.
                        var regex = new Regex(versionPattern, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(10));
                        var match = regex.Match(line);
                        if (match.Success)
                        {
                            var version = match.Groups[1].Value;
                            if (!string.IsNullOrEmpty(version))
                            {
                                versions.Add(version);
                            }
                        }
                    }
                }
            }

            // An empty list means there was no output or no matching runtime line.
            return versions;
        }

        private void DataHandler(string data)
        {
            lock (_consoleOutput) { _consoleOutput.AppendLine(data); }
        }

        /// <summary>
        /// Check if the 'dotnet core' module is installed on the machine.
        /// </summary>
        public bool HasDotNetCoreModule()
        {
            try
            {
                using (var serverManager = new ServerManager())
                {
                    // A null collection is treated below as an empty one.
                    var modules = serverManager.GetApplicationHostConfiguration().GetSection("system.webServer/modules").GetCollection()?.ToList();
                    return (modules ?? Enumerable.Empty<ConfigurationElement>()).Select(module => (string)module["name"]).Any(module => module.Equals(ModuleName, StringComparison.InvariantCultureIgnoreCase));
                }
            }
            catch (Exception e)
            {
                // Any exception while reading the IIS configuration is written to the event log
                // and reported as false.
                new EventLog().WriteError(e, "{0}", "Could not load global modules from IIS.");
                return false;
            }
        }
    }
}
