using System.IO;
using System.Text;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// Writes the Titan configuration file (titan.ini) the classic servers read: the TSS server and the meta
    /// service to use. It goes into the given directory, else the server directory.
    /// </summary>
    public class TitanConfigFilesAction : BaseAction, IAction
    {
        private const string TitanIni = "titan.ini";

        private readonly string _directory;

        public TitanConfigFilesAction(IInstallContext installContext, string directory = null) : base(installContext)
        {
            _directory = directory;
        }

        public string Description => "Creating Titan configuration files";

        public bool ShouldBeAdded() => true;

        protected override void Run()
        {
            var directory = string.IsNullOrEmpty(_directory) ? InstallContext.ServerDirectory : _directory;
            var file = Path.Combine(directory, TitanIni);

            var content = new StringBuilder();
            content.AppendLine("[Titan]");
            content.AppendLine("TSSSERVER=" + InstallationParameters.GetValue("TssServer", ""));
            content.AppendLine("METASERVICE=" + InstallationParameters.MetaServiceUri());
            content.AppendLine("LAND=" + InstallContext.GetCountry());

            Os.Directory.CreateDirectory(directory);
            Os.File.WriteAllText(file, content.ToString(), Encoding.Default);
            Log.TraceMsg(LogEventType.Information, "Created {0}", file);
        }
    }
}
