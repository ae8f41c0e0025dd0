/*
 * Reads the Register entries from the definition file and runs regsvr32 silently on each one found
 * under the target directory, adding /u when unregistering. A missing file is logged as a warning
 * and skipped. A non-zero exit code stops the action with an ActionException, and later entries
 * are not processed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>Registers (or unregisters) with regsvr32 the COM servers the definition file lists.</summary>
    public class RegisterComServerAction : BaseAction, IAction
    {
        private readonly Uri _definitionFileUri;
        private readonly bool _register;

        public RegisterComServerAction(IInstallContext installContext, Uri definitionFileUri, bool register = true) : base(installContext)
        {
            _definitionFileUri = definitionFileUri;
            _register = register;
        }

        public string Description => _register ? "Registering COM servers" : "Unregistering COM servers";

        /// <summary>
        /// Only a missing URI keeps the action out. A URI whose file does not exist is accepted
        /// here, and Run then returns without doing anything.
        /// </summary>
        public bool ShouldBeAdded() => _definitionFileUri != null;

        protected override void Run()
        {
            if (!File.Exists(_definitionFileUri.LocalPath))
            {
                return;
            }

            using (var definitionFile = new DefinitionFile(_definitionFileUri))
            {
                // Only Register entries without parse errors are used. ToList reads them all
                // before the first process starts.
                foreach (var comServer in definitionFile.Where(o => o.Type == DefinitionObjectType.Register && string.IsNullOrEmpty(o.Error)).ToList())
                {
                    var path = Path.Combine(InstallContext.TargetDirectory, comServer.TargetPath, comServer.FileName);
                    if (!File.Exists(path))
                    {
                        Log.TraceMsg(LogEventType.Warning, "COM server {0} not found", path);
                        continue;
                    }

                    // For example, registering C:\App\x.dll gives the arguments /s "C:\App\x.dll".
                    // The quotes keep a path with spaces as one argument.
                    var arguments = (_register ? "/s " : "/u /s ") + "\"" + path + "\"";
                    using (var process = Process.Start(new ProcessStartInfo("regsvr32.exe", arguments) { UseShellExecute = false, CreateNoWindow = true }))
                    {
                        // Waits without a time limit for regsvr32 to end before reading its exit
                        // code.
                        process.WaitForExit();
                        if (process.ExitCode != 0)
                        {
                            throw new ActionException($"regsvr32 {arguments} failed with exit code {process.ExitCode}");
                        }
                    }

                    Log.TraceMsg(LogEventType.Information, "{0} {1}", _register ? "Registered" : "Unregistered", path);
                }
            }
        }
    }
}
