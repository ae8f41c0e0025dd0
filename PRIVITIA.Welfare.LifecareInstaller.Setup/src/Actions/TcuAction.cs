/*
 * Copies a subsystem's client files into TcuDirectory\<subsystem>. If the client folder exists,
 * all its files are copied with relative paths kept. Otherwise, if the zip exists, the zip itself
 * is copied without being extracted. The client definition file, if present, is copied next to
 * them under its own name. Every copy overwrites, and the final log line is written even when
 * nothing was found to copy.
 */
using System;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// Prepares the client update (TCU) of a subsystem: the client part of the package and its definition
    /// file are put in the subsystem's folder of the TCU directory, from which the clients update themselves.
    /// </summary>
    public class TcuAction : BaseAction, IAction
    {
        private readonly SubSystem _subSystem;
        private readonly string _clientPart;
        private readonly Uri _clientDefinitionFileUri;

        public TcuAction(IInstallContext installContext, SubSystem subSystem, string clientPart, Uri clientDefinitionFileUri) : base(installContext)
        {
            _subSystem = subSystem;
            _clientPart = clientPart;
            _clientDefinitionFileUri = clientDefinitionFileUri;
        }

        public string Description => $"Preparing {_subSystem} client update";

        private string ClientDirectory => Path.Combine(InstallContext.Package, _clientPart);

        public bool ShouldBeAdded() => InstallContext.HasPackage() && !string.IsNullOrEmpty(_clientPart);

        protected override void Run()
        {
            // The folder is named after the subsystem's enum name.
            var tcuDirectory = Path.Combine(InstallContext.TcuDirectory, _subSystem.ToString());
            if (Directory.Exists(ClientDirectory))
            {
                foreach (var file in Directory.GetFiles(ClientDirectory, "*", SearchOption.AllDirectories))
                {
                    // For example, Package\<part>\bin\a.dll goes to <tcu folder>\bin\a.dll.
                    var target = Path.Combine(tcuDirectory, file.Substring(ClientDirectory.Length).TrimStart('\\', '/'));
                    Os.Directory.CreateDirectory(Path.GetDirectoryName(target));
                    Os.File.Copy(file, target, true);
                }
            }
            else if (File.Exists(ClientDirectory + ".zip"))
            {
                // The zip keeps its name, <part>.zip, inside the subsystem's folder.
                Os.Directory.CreateDirectory(tcuDirectory);
                Os.File.Copy(ClientDirectory + ".zip", Path.Combine(tcuDirectory, _clientPart + ".zip"), true);
            }

            if (_clientDefinitionFileUri != null && File.Exists(_clientDefinitionFileUri.LocalPath))
            {
                // Created here too, because neither client source may have existed to create it.
                Os.Directory.CreateDirectory(tcuDirectory);
                Os.File.Copy(_clientDefinitionFileUri.LocalPath, Path.Combine(tcuDirectory, Path.GetFileName(_clientDefinitionFileUri.LocalPath)), true);
            }

            Log.TraceMsg(LogEventType.Information, "Client update of {0} prepared in {1}", _subSystem, tcuDirectory);
        }
    }
}
