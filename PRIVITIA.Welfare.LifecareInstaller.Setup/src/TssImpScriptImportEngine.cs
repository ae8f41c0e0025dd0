using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>
    /// Imports an imp script through the TSS import engine (TssImportTask), the codebase TSS database's way;
    /// a relative script path is taken from the server directory. Each subsystem and TSS domain gets its own
    /// import log, as with SqlImpScriptImportEngine.
    /// </summary>
    public class TssImpScriptImportEngine : IImpScriptImportEngine
    {
        private readonly string _serverDirectory;
        private readonly string _logDirectory;
        private readonly string _installId;
        private readonly SubSystem _system;

        public TssImpScriptImportEngine(string serverDirectory, string logDirectory, string installId, SubSystem system)
        {
            _serverDirectory = serverDirectory;
            _logDirectory = logDirectory;
            _installId = installId;
            _system = system;
        }

        public void Import(string metaDomain, string tssDomain, string scriptPath)
        {
            var path = Path.IsPathRooted(scriptPath) ? scriptPath : Path.Combine(_serverDirectory, scriptPath);
            var logFileName = "tssimport_" + _system.ToString().ToLowerInvariant() + "_" + tssDomain + "_" + _installId + ".log";

            Directory.CreateDirectory(_logDirectory);
            new TssImportTask().ImportFile(path, Path.Combine(_logDirectory, logFileName));
        }
    }
}
