using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>
    /// Extracts a zip into a target directory. Locked files are handed to the LockedFileHandler (which may
    /// stop the processes holding them); with Multifuste enabled the tcm structure is left as it is.
    /// Extract returns the entries that could not be extracted.
    /// </summary>
    public class FileExtractHandler
    {
        private const string TcmFolder = "tcm/";

        private readonly ILog _log;
        private readonly PromptDelegate _prompt;
        private readonly InstallationType _installationType;
        private readonly string _zipPath;
        private readonly string _targetDirectory;
        private readonly bool _enableMultifuste;
        private readonly bool _onlyClassic;

        public FileExtractHandler(ILog log, PromptDelegate prompt, InstallationType installationType, string zipPath, string targetDirectory, bool enableMultifuste, bool onlyClassic)
        {
            _log = log;
            _prompt = prompt;
            _installationType = installationType;
            _zipPath = zipPath;
            _targetDirectory = targetDirectory;
            _enableMultifuste = enableMultifuste;
            _onlyClassic = onlyClassic;
        }

        public List<string> Extract()
        {
            var errors = new List<string>();
            var lockedFileHandler = new LockedFileHandler(_log, _installationType, false, _onlyClassic);

            using (var zip = new ZipArchive(_zipPath, ZipArchiveMode.Read, null, _log, lockedFileHandler.Handle, _prompt))
            {
                foreach (var entry in zip.Entries.Where(e => !e.IsDirectory))
                {
                    var name = entry.Name.Replace('\\', '/');
                    if (_enableMultifuste && name.StartsWith(TcmFolder, StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    var destination = Path.Combine(_targetDirectory, name.Replace('/', Path.DirectorySeparatorChar));
                    if (!zip.Extract(entry, destination))
                    {
                        errors.Add(entry.Name);
                    }
                }
            }

            return errors;
        }
    }
}
