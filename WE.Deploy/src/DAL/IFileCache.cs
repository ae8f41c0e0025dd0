/*
 * Contract for a file cache that is checked by path, or by key plus path, and can be saved or
 * cleared.
 */
namespace WE.Deploy.DAL
{
    public interface IFileCache
    {
        void Save();

        void Clear();

        bool Exist(string path);

        bool Exist(string key, string path);
    }
}
