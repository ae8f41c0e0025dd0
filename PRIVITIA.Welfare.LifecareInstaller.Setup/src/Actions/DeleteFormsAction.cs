/*
 * Reads the package's delete list and removes, from the target directory, each listed form that
 * has no country or matches the installation's country. Nothing happens if the list file is
 * absent. Listed forms that are already gone are skipped without a log line.
 */
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// After an upgrade, deletes the forms the package's delete-files file (deletefiles.txt) names as obsolete:
    /// each under its folder of the target directory, only for the installation's country when one is given.
    /// </summary>
    public class DeleteFormsAction : BaseAction, IAction
    {
        private const string DeleteFilesFileName = "deletefiles.txt";

        public DeleteFormsAction(IInstallContext installContext) : base(installContext)
        {
        }

        public string Description => "Deleting obsolete forms";

        private string DeleteFilesFilePath => Path.Combine(InstallContext.Package, DeleteFilesFileName);

        public bool ShouldBeAdded() => InstallContext.HasPackage();

        protected override void Run()
        {
            // Missing list file means no forms are deleted and the action still succeeds.
            if (!File.Exists(DeleteFilesFilePath))
            {
                return;
            }

            var country = InstallContext.GetCountry();
            using (var deleteFilesFile = new DeleteFilesFile(new System.Uri(DeleteFilesFilePath)))
            {
                // Entries with a parse error or an empty name are dropped. An entry without a
                // country applies to every installation; otherwise its country must equal the
                // installation's, ignoring case.
                foreach (var form in deleteFilesFile.Where(f => string.IsNullOrEmpty(f.Error) && !string.IsNullOrEmpty(f.Name)
                                                                 && (string.IsNullOrEmpty(f.Country) || f.Country.Equals(country, System.StringComparison.InvariantCultureIgnoreCase))).ToList())
                {
                    // A null folder becomes empty, so such a form is looked for directly in the
                    // target directory.
                    var path = Path.Combine(InstallContext.TargetDirectory, form.Folder ?? string.Empty, form.Name);
                    if (Os.File.Exists(path))
                    {
                        Os.File.Delete(path);
                        Log.TraceMsg(LogEventType.Information, "Deleted {0}", path);
                    }
                }
            }
        }
    }
}
