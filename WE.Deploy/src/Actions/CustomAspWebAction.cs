/*
 * Copies files kept under any folder named custom over the same-named files elsewhere in an IIS
 * application's physical path, when the application config turns this on. The public method lists
 * every file under the root recursively. It splits the list into custom sources and web targets,
 * and only goes on if at least one custom file exists. Each target is matched to a source by file
 * name alone, its read-only flag is cleared, and it is overwritten. A failure on one file is
 * logged as a warning and does not stop the rest.
 */
using System;
using System.Linq;
using System.IO;
using PRIVITIA.Welfare.Common.Diagnostics;
using WE.Deploy.Entities;
using PRIVITIA.Welfare.Common.OS;


namespace WE.Deploy.Actions
{
    public class CustomAspWebAction
    {
        private readonly ISysLogBase _log;
        private readonly IOs _os;


        public CustomAspWebAction(ISysLogBase log, IOs os)
        {
            _log = log;
            _os = os;
        }


        public void ReplaceCustomFiles(IisAppConfig appConfig)
        {
            if (!appConfig.ReplaceCustomFiles)
            {
                return;
            }


            var rootPath = appConfig.PhysicalPath;
            var paths = _os.Directory.GetFiles(rootPath, "*.*", SearchOption.AllDirectories);
            // A path containing \custom\ in any letter case is a source, and every other path is a
            // target; for example, a path ending Custom\web.config is a source and one ending
            // bin\web.config is a target, but a file sitting directly inside the root's own custom
            // folder only counts if the root path ends with that folder plus a backslash.
            var webFilePaths = paths.Where(f => !f.ToLower().Contains(@"\custom\")).ToArray();
            var customFilePaths = paths.Where(f => f.ToLower().Contains(@"\custom\")).ToArray();

            if (customFilePaths.Length > 0)
            {
                _log.ReportInformation("Restore customer specific files");
                ReplaceCustomFiles(customFilePaths, webFilePaths);
            }
        }


        private void ReplaceCustomFiles(string[] customFilePaths, string[] webFilePaths)
        {
            foreach (var webFilePath in webFilePaths)
            {
                // When two custom files share a name, the first one in GetFiles order wins, and
                // every web file with that name in any subfolder is overwritten by it.
                var customFile = GetCustomFile(webFilePath, customFilePaths);

                if (!string.IsNullOrEmpty(customFile))
                {
                    TryReplaceFile(customFile, webFilePath);
                }
            }
        }


        private static string GetCustomFile(string filePath, System.Collections.Generic.IEnumerable<string> customFilePaths)
        {
            var fileName = Path.GetFileName(filePath);

            return customFilePaths.FirstOrDefault(customFilePath => !string.IsNullOrEmpty(customFilePath) && Path.GetFileName(customFilePath).Equals(fileName, StringComparison.InvariantCultureIgnoreCase));
        }


        private void TryReplaceFile(string sourcePath, string targetPath)
        {
            // Exceptions are logged and not rethrown, so the remaining targets are still
            // processed.
            try
            {
                var attr = _os.File.GetAttributes(targetPath);
                // Only the read-only bit is removed, so that Copy with overwrite can write the
                // target; all other attributes stay as they were.
                attr &= ~FileAttributes.ReadOnly;
                _os.File.SetAttributes(targetPath, attr);

                _os.File.Copy(sourcePath, targetPath, true);
                _log.ReportInformation($"Replaced {targetPath} with {sourcePath}");
            }
            catch (Exception exc)
            {
                _log.ReportWarning($"Failed to replace {targetPath} with {sourcePath}", exc);
            }
        }
    }
}
