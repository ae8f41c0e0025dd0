/*
 * For each ini file, builds the text in memory: a [section] header, its key=value lines, then a
 * blank line. The result is written in the system's default ANSI encoding, and the file's folder
 * is created first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>Writes the subsystems' system ini files (sections in the order first added).</summary>
    public class SystemIniFileAction : BaseAction, IAction
    {
        private readonly List<SystemIniFile> _systemIniFiles;

        public SystemIniFileAction(IInstallContext installContext, List<SystemIniFile> systemIniFiles) : base(installContext)
        {
            _systemIniFiles = systemIniFiles ?? new List<SystemIniFile>();
        }

        public string Description => "Creating system ini files";

        public bool ShouldBeAdded() => _systemIniFiles.Any();

        protected override void Run()
        {
            foreach (var systemIniFile in _systemIniFiles)
            {
                var content = new StringBuilder();
                // GroupBy keeps sections in the order they first appear. It also gathers all items
                // of a section even when they are spread through the list.
                foreach (var section in systemIniFile.GetObjects().GroupBy(o => o.Section))
                {
                    content.AppendLine($"[{section.Key}]");
                    // Items with an empty key still make their section appear but add no line, so
                    // a section may be written as a bare header.
                    foreach (var item in section.Where(i => !string.IsNullOrEmpty(i.Key)))
                    {
                        content.AppendLine($"{item.Key}={item.Value}");
                    }

                    content.AppendLine();
                }

                Os.Directory.CreateDirectory(Path.GetDirectoryName(systemIniFile.Name));
                // Replaces any file already at that path.
                Os.File.WriteAllText(systemIniFile.Name, content.ToString(), Encoding.Default);
                Log.TraceMsg(LogEventType.Information, "Created {0}", systemIniFile.Name);
            }
        }
    }
}
