/*
 * Copies every .dll in the environment's extra-bin folder into an application's bin folder,
 * overwriting what is there. The one exception is MemoryCacheStateProvider.dll: it is not copied
 * when the application already ships the fully named state provider assembly, and any stale copy
 * is deleted. Nothing happens when the application has no bin folder or the extra-bin path is
 * empty or missing.
 */
using System;
using System.IO;
using System.Linq;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace WE.Deploy.Actions
{
    public class ExtraBinariesAction
    {
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;
        private readonly ISysLogBase _log;

        public ExtraBinariesAction(IEnvironmentConfigRepository environmentConfigRepository, ISysLogBase log)
        {
            _environmentConfigRepository = environmentConfigRepository;
            _log = log;
        }

        public void AddExtraBinaries(IisAppConfig appConfig)
        {
            var appConfigBinFolder = Path.Combine(appConfig.PhysicalPath, "bin");
            var extraBinFolder = _environmentConfigRepository.ExtraBinPath;

            // The application's bin folder is checked first, so a missing extra-bin path is never
            // reported for applications without a bin folder.
            if (!Directory.Exists(appConfigBinFolder))
            {
                _log.ReportDebug("Skipping deploy of extra bin, application does not contain a bin folder");
                return;
            }

            if (string.IsNullOrEmpty(extraBinFolder) || !Directory.Exists(extraBinFolder))
            {
                _log.ReportDebug("Skipping deploy of extra bin. " + extraBinFolder + " does not exist");
                return;
            }

            // Only top-level .dll files are taken; subfolders are not searched.
            var extraBinFiles = Directory.EnumerateFiles(extraBinFolder, "*.dll").Select(file => new FileInfo(file));
            foreach (var extraBin in extraBinFiles)
            {
                var binFile = Path.Combine(appConfigBinFolder, "PRIVITIA.Welfare.Common.MemoryCache.StateProvider.dll");

                // The name comparison is ordinal and case-sensitive, so a differently cased file
                // is copied like any other. Deleting the stale copy keeps both provider assemblies
                // from sitting in one bin folder.
                if (extraBin.Name.Equals("MemoryCacheStateProvider.dll") && File.Exists(binFile))
                {
                    _log.ReportDebug("Skipping deploy of extra bin. PRIVITIA.Welfare.Common.MemoryCache.StateProvider.dll exist in bin folder");
                    if (File.Exists(Path.Combine(appConfigBinFolder, extraBin.Name)))
                    {
                        _log.ReportDebug("Deleting MemoryCacheStateProvider.dll");
                        File.Delete(Path.Combine(appConfigBinFolder, extraBin.Name));
                    }
                    continue;
                }

                _log.ReportDebug("Adding extra bin file " + extraBin.Name + " to " + appConfigBinFolder);
                // The copy goes through FileUtil with overwrite enabled.
                FileUtil.SetWriteableAndCopy(extraBin.FullName, Path.Combine(appConfigBinFolder, extraBin.Name), true, _log);
            }

        }
    }
}
