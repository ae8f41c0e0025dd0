/*
 * Contract that locates script files under RootPath by country and directory, returning either one
 * file's path or all files in a directory.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Data;

namespace WE.Deploy.DAL
{
    public interface IScriptFileRepository
    {
        string RootPath { get; }
        IEnumerable<string> Directories { get; }
        string GetFilePath(string country, string directory, string fileName);

        IEnumerable<string> GetAllFiles(string country, string directory);
    }
}
