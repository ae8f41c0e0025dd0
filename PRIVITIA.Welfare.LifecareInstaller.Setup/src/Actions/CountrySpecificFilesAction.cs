/*
 * Moves the files in each given directory's country subfolder up into that directory, overwriting
 * files with the same name. The subfolder is then deleted if it is empty. A failure on one file is
 * logged and the next file is tried. Other errors are wrapped in an ActionException.
 */
using System;
using System.Linq;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class CountrySpecificFilesAction : BaseAction, IAction
    {
        private readonly string[] _directories;
        
        public string Description => "Moving country specific files.";

        public CountrySpecificFilesAction(InstallContext installContext, string[] directories)
            : base(installContext)
        {
            _directories = directories;
        }

        public bool ShouldBeAdded()
        {
            // An empty directory list means the action is not added.
            return _directories.Any();
        }

        protected override void Run()
        {
            try
            {
                foreach (var directory in _directories)
                {
                    CopyCountrySpecificFiles(directory);
                }
            }
            catch (Exception e)
            {
                throw new ActionException("Failed to move country specific files.", e);
            }
        }

        private void CopyCountrySpecificFiles(string directory)
        {
            var countrySpecificDirectory = Path.Combine(directory, InstallContext.GetCountry());
            if (!Os.Directory.Exists(countrySpecificDirectory))
            {
                return;
            }

            // Lists only the top level, so subfolders stay where they are and keep the country
            // folder from being deleted.
            var filesInCountryDirectory = Os.Directory.GetFiles(countrySpecificDirectory);
            if (!filesInCountryDirectory.Any())
            {
                return;
            }

            Log.TraceMsg(LogEventType.Information, "Moving files from source ({0}) to target ({1}).",
                countrySpecificDirectory, directory);

            foreach (var filePath in filesInCountryDirectory)
            {
                var fileName = Path.GetFileName(filePath);
                if (fileName is null)
                {
                    continue;
                }

                try
                {
                    // Copy then delete. If the delete fails, the file stays in both places and
                    // IsEmpty keeps the folder.
                    Os.File.Copy(filePath, Path.Combine(directory, fileName), true);
                    Os.File.Delete(filePath);
                }
                catch (Exception e)
                {
                    Log.TraceMsg(LogEventType.Error, "Failed to move file ({0}): {1}",
                        fileName, e.Message);
                }
            }

            if (IsEmpty(countrySpecificDirectory))
            {
                Os.Directory.Delete(countrySpecificDirectory);
            }
        }
        
        private bool IsEmpty(string directory)
        {
            return !Os.Directory.GetFiles(directory).Any() && !Os.Directory.GetDirectories(directory).Any();
        }
    }
}
