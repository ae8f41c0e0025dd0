/*
 * Remembers which script files (by path and content) have already been run, so repeatable scripts
 * are skipped when unchanged. Files seen since the last Save are pending: Save writes them to
 * filecache.txt under the folder given, Clear forgets them (e.g. after a failed run).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace WE.Deploy.DAL
{
    public class FileCache : IFileCache
    {
        public const string FileName = "filecache.txt";

        private readonly string _cacheFile;
        private readonly HashSet<string> _saved = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _pending = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public FileCache(string folder)
        {
            _cacheFile = Path.Combine(folder ?? string.Empty, FileName);
            if (File.Exists(_cacheFile))
            {
                _saved.UnionWith(File.ReadAllLines(_cacheFile));
            }
        }

        public void Save()
        {
            _saved.UnionWith(_pending);
            _pending.Clear();
            var folder = Path.GetDirectoryName(_cacheFile);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllLines(_cacheFile, _saved);
        }

        public void Clear()
        {
            _pending.Clear();
        }

        public bool Exist(string path)
        {
            return Exist(string.Empty, path);
        }

        /// <returns>true when this file, unchanged, was saved before under this key; otherwise it becomes pending</returns>
        public bool Exist(string key, string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            string hash;
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(path))
            {
                hash = Convert.ToBase64String(sha.ComputeHash(stream));
            }

            var entry = key + "|" + Path.GetFullPath(path) + "|" + hash;
            if (_saved.Contains(entry))
            {
                return true;
            }

            _pending.Add(entry);
            return false;
        }
    }
}
