/*
 * Opens a zip archive, from a file path or a caller's stream, and extracts its entries under an
 * output folder. Unzip filters the entries, skips any whose path resolves outside that folder, and
 * passes each remaining entry to Extract. Extract deletes leftover .tmp and .PendingOverwrite
 * files next to the target and writes the entry. If the write throws, it moves the existing file
 * into the ToBeDeletedFolder, calls the lock callback and tries once more. The archive stays open
 * for reads by ReadTextFile and GetFilePaths until Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common.Diagnostics;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    public class UnzipAction : IUnzipAction, IDisposable
    {
        public string Path { get; }
        /// <summary>
        /// Code page number passed to Encoding.GetEncoding by the shorter constructors; it only
        /// affects how entry names are decoded.
        /// </summary>
        const int DefaultEncoding = 437;
        private readonly OnFileLockedDelegate _onFileLocked;
        private readonly ZipArchive _zipFile;

        private ISysLogBase Log { get; }

        public UnzipAction(string path, ISysLogBase log, OnFileLockedDelegate onFileLocked = null)
            : this(path, log, onFileLocked, Encoding.GetEncoding(DefaultEncoding))
        { }

        /// <summary>
        /// Subfolder of the output path where files that could not be overwritten are moved; Unzip
        /// tries to remove it at the start of each run.
        /// </summary>
        public string ToBeDeletedFolder = "toBeDeleted";

        public UnzipAction(string path, ISysLogBase log, OnFileLockedDelegate onFileLocked, Encoding encoding)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }
            
            // leaveOpen is false here, so disposing the archive also closes the file stream opened
            // on this line; a file the archive cannot read is closed here.
            var stream = File.OpenRead(path);
            try
            {
                _zipFile = new ZipArchive(stream, ZipArchiveMode.Read, false, encoding);
            }
            catch
            {
                stream.Dispose();
                throw;
            }
            Path = path;
            Log = log;
            // Substituting a no-op keeps _onFileLocked non-null, so Extract can call it without
            // checking.
            _onFileLocked = onFileLocked ?? OnFileLockedNoOp;
        }

        public UnzipAction(Stream zipStream, string path, ISysLogBase log, OnFileLockedDelegate onFileLocked = null)
            : this(zipStream, path, log, onFileLocked, Encoding.GetEncoding(DefaultEncoding))
        { }

        public UnzipAction(Stream zipStream, string path, ISysLogBase log, OnFileLockedDelegate onFileLocked, Encoding encoding)
        {
            // leaveOpen is true, so the caller still owns zipStream and must close it after
            // Dispose.
            _zipFile = new ZipArchive(zipStream, ZipArchiveMode.Read, true, encoding);
            Path = path;
            Log = log;
            _onFileLocked = onFileLocked ?? OnFileLockedNoOp;
        }

        public string ReadTextFile(string pathInZip)
        {
            // Compared against the stored FullName, which uses '/' separators, so callers must
            // pass paths like "dir/file.txt"; the match ignores case. The first match wins if
            // names repeat.
            var file = _zipFile.Entries.FirstOrDefault(ze => ze.FullName.Equals(pathInZip, StringComparison.InvariantCultureIgnoreCase));

            if (file == null)
            {
                return null;
            }

            using (var buff = new MemoryStream())
            {
                using (var stream = file.Open())
                {
                    stream.CopyTo(buff);
                }

                // Content is always decoded as UTF-8; the constructor's encoding applies only to
                // entry names.
                return new UTF8Encoding().GetString(buff.ToArray());
            }
        }

        public UnzipResult Unzip(string outputPath, Regex match = null, bool ignorePattern = false)
        {
            // Runs before any entry is written, so files moved aside on an earlier run get a
            // chance to be removed once their locks are released.
            FileUtil.TryDeleteFolder(outputPath + "\\" + ToBeDeletedFolder);

            var res = new UnzipResult();

            foreach (var entry in _zipFile.Entries.Where(e =>
            {
                if (match != null)
                {
                    // Acts as an exclusive or. Without ignorePattern, only matching entries pass;
                    // with it, only non-matching ones do. For example, with the pattern \.config$
                    // and ignorePattern true, "web.config" is skipped and "bin/a.dll" is
                    // extracted.
                    if (match.IsMatch(e.FullName) && !ignorePattern || !match.IsMatch(e.FullName) && ignorePattern)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }))
            {
                var fileName = entry.FullName.Replace('/', '\\');
                var destinationPath = System.IO.Path.Combine(outputPath, fileName);
                // An entry named "..\evil.dll" with output C:\out combines to C:\out\..\evil.dll,
                // which resolves to C:\evil.dll, so it is recorded as failed rather than written.
                if (!IsInsideFolder(destinationPath, outputPath))
                {
                    Log.ReportWarning($"Skipped entry {entry.FullName} because it resolves outside {outputPath}", (string)null);
                    res.FilesFailed.Add(destinationPath);
                    continue;
                }
                if (Extract(entry, destinationPath, outputPath))
                {
                    res.FilesExtracted.Add(destinationPath); 
                }
                else
                {
                    res.FilesFailed.Add(destinationPath);
                }
            }

            return res;
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // An empty folder is treated as the current directory. Trailing separators are trimmed
            // so that "C:\out\" and "C:\out" compare equal.
            var basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            var fullPath = System.IO.Path.GetFullPath(path)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);

            return fullPath.Equals(basePath, StringComparison.OrdinalIgnoreCase)
                   || fullPath.StartsWith(basePath + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private bool Extract(ZipArchiveEntry entry, string path, string outputPath, bool isRetry = false)
        {
            // Directory entries have an empty Name because their FullName ends in '/', so they
            // only create the folder and always count as success.
            if (String.IsNullOrEmpty(entry.Name))
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }

            // Must run for each file just before it is written, because leftover copies belong to
            // that specific target file.
            DeleteTmpFiles(path);

            // Clearing the read-only flag first lets FileMode.Create truncate an existing file
            // instead of throwing.
            FileUtil.RemoveReadOnlyFlag(path, Log);

            var directoryName = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            bool success = true;

            try
            {
                using (var stream = entry.Open())
                {
                    using (var output = File.Open(path, FileMode.Create, FileAccess.ReadWrite))
                    {
                        stream.CopyTo(output);
                    }
                }
            }
            catch (Exception ex)
            {
                success = false;

                // Common files are failing, but likely because they are being used.
                // Callback to inform the caller, then retry once.
                if (isRetry)
                {
                    // On the second failure, paths containing BIN\ROSLYN\ are still reported as
                    // extracted; every other path stays failed.
                    if (path.ToUpper().Contains(@"BIN\ROSLYN\"))
                    {
                        Log.ReportWarning($"Failed 2nd attempt to extract {path}, but will continue anyway (Roslyn files). Reason: {ex.Message}", ex);
                        success = true;
                    }
                    else
                    {
                        Log.ReportWarning($"Failed 2nd attempt to extract {path} failed. Reason: {ex.Message}", ex);
                    }

                }
                else
                {
                    // Moving the existing file out of the way frees its name, so the retry can
                    // create a new file even if the old one is still in use.
                    TryMoveFile(path, outputPath);

                    // The callback's boolean result is ignored; the single retry happens
                    // regardless.
                    _onFileLocked(path);

                    // isRetry set to true limits recursion to one extra attempt.
                    success = Extract(entry, path, outputPath, true);
                }
            }

            return success;
        }

        private void TryMoveFile(string path, string outputPath)
        {
            var outputFolder = System.IO.Path.Combine(outputPath, ToBeDeletedFolder);

            try
            {
                if (!File.Exists(path))
                {
                    return;
                }

                var filename = System.IO.Path.GetFileName(path);

                if (!Directory.Exists(outputFolder))
                {
                    Directory.CreateDirectory(outputFolder);
                }

                // The prefix is a new GUID in uppercase hex, so moving the same file name again,
                // from another folder or on a later attempt, produces a different target name.
                File.Move(path, System.IO.Path.Combine(outputFolder, Guid.NewGuid().ToString("N").ToUpper() + "_" + filename));
            }
            catch (Exception ex)
            {
                // A failed move is only logged; Extract still invokes the callback and retries.
                Log.ReportWarning($"Failed to move {path} to {outputFolder} due to {ex.Message}", ex);
            }
        }

        public List<string> GetFilePaths()
        {
            // Includes directory entries and returns names with '/' separators exactly as stored.
            return _zipFile.Entries.Select(entry => entry.FullName).ToList();
        }

        private void DeleteTmpFiles(string path)
        {
            // When updating binaries (and likely other files too) the original file gets renamed with .tmp extension
            // So this is not a bulk task, it has to be done file-by-file before the extracting takes place
            foreach (var format in new[] { "tmp", "PendingOverwrite" })
            {
                var tmpPath = $"{path}.{format}";
                if (File.Exists(tmpPath))
                {
                    try
                    {
                        FileUtil.SetWriteableAndDelete(tmpPath, Log);
                        Log.ReportDebug($"Deleted temporary file {tmpPath} before extracting {path}");
                    }
                    catch (Exception e)
                    {
                        // A failed delete is logged at information level and does not stop the
                        // extraction that follows.
                        Log.ReportInformation("Failed to delete {0} before extracing due to: {1}", tmpPath, e.Message);
                    }

                }
            }
        }

        private static bool OnFileLockedNoOp(string path)
        {
            return false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the archive is released, and the disposing flag only guards that call.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                _zipFile.Dispose();
            }
        }
    }
}
