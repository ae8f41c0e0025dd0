/*
 * Abstracts recursive deletion of a directory path behind an interface.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.IO
{
    public interface IDirectoryEx
    {
        void DeleteRecursive(string path);
    }
}
