/*
 * Wraps the System.IO.Compression archive behind IZipArchive, where both constructors open a path
 * or a caller's stream and route through Open, which sets the single inner archive every other
 * member uses. Add copies a file or stream into a new entry under a normalized forward-slash name.
 * Extracting to a path creates folders, writes through the stream overload and stamps file times.
 * On access or I/O errors it loops: clear attributes once, call the locked-file callback once,
 * then skip TcmComDll, prompt, or give up. Dispose releases the inner archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.IO
{
    public class ZipArchive : IZipArchive
    {
        private readonly ILog _log;
        /// <summary>
        /// Called once per extraction on the first IOException; a true result makes a later failure
        /// without a prompt throw AbortException instead of returning false.
        /// </summary>
        private readonly Func<string, bool> _handleFileLocked;
        /// <summary>
        /// When null, failures after the first retry end without asking; otherwise shown with
        /// abort, retry and ignore buttons.
        /// </summary>
        private readonly PromptDelegate _prompt;
        private System.IO.Compression.ZipArchive _zipArchive;

        /// <summary>
        /// Compared case-insensitively with the file name only, so a copy in any folder is skipped
        /// after repeated I/O failure and reported as success.
        /// </summary>
        private const string TcmComDll = "tcmcom.dll";

        /// <summary>
        /// Read shares read access, Create creates or truncates, and Update needs an existing file;
        /// the last two lock other openers out, and leaveOpen is false so disposal closes the file.
        /// </summary>
        public ZipArchive(string zip, ZipArchiveMode mode, Encoding encoding = null, ILog log = null, Func<string, bool> handleFileLocked = null, PromptDelegate prompt = null)
        {
            _log = log ?? new NullLog();
            _handleFileLocked = handleFileLocked ?? LogFileLocked;
            _prompt = prompt;

            Stream stream;
            switch (mode)
            {
                case ZipArchiveMode.Read:
                    stream = File.Open(zip, FileMode.Open, FileAccess.Read, FileShare.Read);
                    break;
                case ZipArchiveMode.Create:
                    stream = File.Open(zip, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                    break;
                case ZipArchiveMode.Update:
                    stream = File.Open(zip, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    break;
                default:
                    // Any other mode value throws before a file is opened.
                    throw new ArgumentException("Unsupported ZipArchiveMode", "mode");
            }

            try
            {
                Open(stream, mode, false, encoding);
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }

        public ZipArchive(Stream zip, ZipArchiveMode mode, bool leaveOpen, Encoding encoding = null, ILog log = null, Func<string, bool> handleFileLocked = null, PromptDelegate prompt = null)
        {
            _log = log ?? new NullLog();
            _handleFileLocked = handleFileLocked ?? LogFileLocked;
            _prompt = prompt;

            Open(zip, mode, leaveOpen, encoding);
        }

        public IEnumerable<IZipEntry> Entries
        {
            // Each enumeration wraps the current entries in new ZipEntry objects, so entries added
            // later are included.
            get { return _zipArchive.Entries.Select(entry => new ZipEntry(entry)); }
        }

        public bool Add(string source, string name, DateTime lastModified, string comment)
        {
            using (var fileStream = File.OpenRead(source))
            {
                // The file stream is closed after the copy whatever Add returns.
                return Add(fileStream, name, lastModified, comment);
            }
        }

        public bool Add(Stream source, string name, DateTime lastModified, string comment)
        {
            var filename = NormalizeName(name);
            var entry = _zipArchive.CreateEntry(filename, CompressionLevel.Optimal);
            entry.LastWriteTime = lastModified;
            using (var entryStream = entry.Open())
            {
                // Copies from the source's current position to its end; the source is neither
                // rewound nor closed.
                source.CopyTo(entryStream);
            }
            return true;
        }

        public bool Extract(IZipEntry entry, string destination)
        {
            // Relative parent segments in either separator style are refused before anything on
            // disk is touched.
            if (destination.Contains("../") || destination.Contains("..\\"))
            {
                throw new ArgumentException("Destination path contains invalid characters(" + destination + ").");
            }
            
            if (entry.IsDirectory)
            {
                if (!Directory.Exists(destination))
                {
                    Directory.CreateDirectory(destination);
                }
                return true;
            }

            // Ensure directory exists
            var directory = Path.GetDirectoryName(destination);
            // A bare file name yields an empty directory, so no folder is created for it.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Loop state: fileLocked keeps the callback's answer, writeAttempted limits the
            // callback to one call, overwrite limits the attribute reset to one try.
            var fileLocked = false;
            var writeAttempted = false;
            var overwrite = false;

            while (true)
            {
                try
                {
                    using (var destStream = File.Create(destination))
                    {
                        if (!Extract(entry, destStream))
                        {
                            return false;
                        }
                    }
                    // Times are set after the stream is closed so the final write cannot change
                    // them.
                    File.SetCreationTime(destination, entry.LastModified);
                    File.SetLastWriteTime(destination, entry.LastModified);
                    return true;
                }
                catch (UnauthorizedAccessException ex)
                {
                    // A second access failure after the attributes were cleared ends the attempt.
                    if (overwrite)
                    {
	                    _log.TraceMsg(LogEventType.Warning, ex, "Not permitted to overwrite file during extraction: {0}", destination);
	                    return false;
                    }
                    // For example, a read-only existing file fails the first Create, gets Normal
                    // attributes, and the next pass overwrites it.
                    File.SetAttributes(destination, FileAttributes.Normal);
                    overwrite = true;
                    continue;
                }
                catch (IOException ex)
                {
                    // The first I/O failure retries at once without prompting.
                    if (!writeAttempted)
                    {
                        _log.TraceMsg(LogEventType.Verbose, "Failed to extract {0} due to {1}.", destination, ex.Message);
                        fileLocked = _handleFileLocked(destination);
                        writeAttempted = true;
                        continue;
                    }

                    if (Path.GetFileName(destination).Equals(TcmComDll, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _log.TraceMsg(LogEventType.Information, "Skipping extract {0} due to {1}.", destination, ex.Message);
                        return true;
                    }

                    // Without a prompt, only a callback that reported the file locked turns the
                    // failure into an abort.
                    if (_prompt == null)
                    {
                        if (fileLocked) throw new AbortException("File extraction aborted due to not being able to extract " + destination + ".");
                        return false;
                    }

                    // Abort throws, Ignore returns false, and every other known answer loops to
                    // retry; an unknown value throws.
                    switch (_prompt("File Extract Error", "Failed to extract " + destination + ".", PromptButtons.AbortRetryIgnore))
                    {
                        case PromptResult.Cancel:
                        case PromptResult.Ok:
                        case PromptResult.No:
                        case PromptResult.None:
                        case PromptResult.Retry:
                        case PromptResult.Yes:
                            break;
                        case PromptResult.Abort:
                            throw new AbortException("File extraction aborted by the user when trying to extract " + destination + ".");
                        case PromptResult.Ignore:
                            return false;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    // retry
                    continue;
                }
            }
        }

        public bool Extract(IZipEntry entry, Stream destination)
        {
            // The entry is looked up by its Name in the inner archive; a missing name returns
            // false without writing, and the destination stays open.
            var zipEntry = _zipArchive.GetEntry(entry.Name);
            if (zipEntry == null) return false;
            using (var entryStream = zipEntry.Open())
            {
                entryStream.CopyTo(destination);
            }
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _zipArchive.Dispose();
            }
        }

        private void Open(Stream stream, ZipArchiveMode mode, bool leaveOpen, Encoding encoding)
        {
            // The cast relies on the project's mode values matching the library's; a null encoding
            // leaves name decoding to the library.
            _zipArchive = new System.IO.Compression.ZipArchive(stream, (System.IO.Compression.ZipArchiveMode) mode, leaveOpen, encoding);
        }

        /// <summary>
        /// Default callback: logs and returns false, so failures with no prompt return false
        /// instead of aborting.
        /// </summary>
        private bool LogFileLocked(string path)
        {
            _log.TraceMsg(LogEventType.Warning, "Unable to extract {0}", path);
            return false;
        }

        /// <summary>
        /// For example ".\bin\a.dll" becomes "bin/a.dll", and "C:\x\y.txt" becomes "C:/x/y.txt",
        /// loses everything through the first colon, and is trimmed to "x/y.txt".
        /// </summary>
        private static string NormalizeName(string filename)
        {
            filename = filename.Replace('\\', '/');
            if (filename.StartsWith("./"))
            {
                filename = filename.Substring(2);
            }
            var index = filename.IndexOf(':');
            if (index >= 0)
            {
                filename = filename.Remove(0, index + 1);
            }
            return filename.Trim('/');
        }
    }
}
