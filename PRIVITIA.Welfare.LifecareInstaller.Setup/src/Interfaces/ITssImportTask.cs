/*
 * Imports a file or script text, each writing to a log path.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    public interface ITssImportTask
    {
        void ImportFile(string path, string logPath);

        void ImportScript(string script, string logPath, string basePath);
    }
}
