/*
 * Extends Uri with query-string building and stream opening. AddQueryStringParameters splits the
 * original string at '?' and '#', appends the parameters to the parsed query and puts the pieces
 * back together. Open dispatches by scheme. File paths are opened from disk, or read out of .zip
 * or .pkg archives, nested ones included, when the path runs through one. The schemes http and
 * https go through WebClient, and res reads embedded assembly resources. Files read from archives
 * are cached as byte arrays in a static dictionary under a lock and served as new MemoryStreams
 * until ClearZipFileCache empties it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.Common.Extensions
{
    /// <summary>
    /// Extensions for System.Uri
    /// </summary>
    public static class UriExtensions
    {
        /// <summary>
        /// Add a query string parameter to this uri
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static Uri AddQueryStringParameter(this Uri uri, KeyValuePair<string, string> parameter)
        {
            return AddQueryStringParameters(uri, new[] { parameter });
        }

        /// <summary>
        /// Add a query string parameter to this uri
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Uri AddQueryStringParameter(this Uri uri, string name, string value)
        {
            return AddQueryStringParameter(uri, new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// Add query string parameters to this uri
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static Uri AddQueryStringParameters(this Uri uri, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            // The parameters are listed once so they can be tested and enumerated again. A null or
            // empty set returns the same uri object unchanged.
            parameters = (parameters ?? Enumerable.Empty<KeyValuePair<string, string>>()).ToList();
            if (!parameters.Any()) return uri;

            // A null uri counts as an empty string. The split happens only at the first '?'.
            // Example: "page.aspx?a=1#top" gives "page.aspx", then "a=1" and "top".
            var split = (uri?.OriginalString ?? string.Empty).Split(new[] { '?' }, 2);
            var queryAndFragment = (split.Length > 1 ? split[1] : string.Empty).Split(new[] { '#' }, 2);
            // ParseQueryString decodes the existing query. Add keeps any existing value of the
            // same name and adds the new one beside it rather than replacing it.
            var query = HttpUtility.ParseQueryString(queryAndFragment[0]);
            parameters.ForEach(x => query.Add(x.Key, x.Value));
            var uriString = new StringBuilder(split[0]);
            if (query.Count > 0)
            {
                uriString.Append("?");
                // The collection re-encodes all values. Example: adding ("b", "2") to
                // "page.aspx?a=1#top" yields "page.aspx?a=1&b=2#top".
                uriString.Append(query.ToString());
            }

            var fragment = queryAndFragment.Length > 1 ? queryAndFragment[1] : string.Empty;
            if (!string.IsNullOrEmpty(fragment))
            {
                uriString.Append("#");
                uriString.Append(fragment);
            }

            // RelativeOrAbsolute lets a relative input come back as a relative uri.
            return new Uri(uriString.ToString(), UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// Extracted files keyed by uri.ToString(). Each entry holds the whole file, so memory
        /// grows with every distinct file read from an archive.
        /// </summary>
        private static readonly Dictionary<string, byte[]> ZipFileCache = new Dictionary<string, byte[]>();

        /// <summary>
        /// Running total of cached bytes, increased for each cached file and reset to 0 by
        /// ClearZipFileCache.
        /// </summary>
        private static int _zipFileCacheSize = 0;

        /// <summary>
        /// Determines if uri exists
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static bool Exists(this Uri uri)
        {
            // try open the file
            try
            {
                // Opens for read and disposes at once. For http this still performs a request. Any
                // exception, including an unsupported scheme or a missing file, yields false.
                using (Open(uri, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Open a stream to this Uri
        /// </summary>
        public static Stream Open(this Uri uri, FileMode mode = FileMode.Open, FileAccess access = FileAccess.Read, FileShare fileShare = FileShare.Read)
        {
            // The uri must be absolute, because reading Scheme from a relative Uri throws. Files
            // are handled first because only they accept modes other than Open/Read.
            if (uri.Scheme == "file")
                return OpenFile(uri, mode, access, fileShare);

            if (mode != FileMode.Open || access != FileAccess.Read)
                throw new NotSupportedException("Only file resources support other modes than Open/Read.");

            switch (uri.Scheme)
            {
                case "http":
                case "https":
                    return OpenHttp(uri);
                case "res":
                    return OpenAssemblyResource(uri);
                default:
                    throw new ArgumentException("unsupported scheme " + uri.Scheme);
            }
        }

        private static Stream OpenFile(Uri uri, FileMode mode, FileAccess access, FileShare fileShare = FileShare.Read)
        {
            Uri zipUri;
            string fileInZip;
            // A path that runs through an archive is read-only and goes through the cache.
            if (GetZipUri(uri, out zipUri, out fileInZip))
            {
                if (mode != FileMode.Open || access != FileAccess.Read)
                    throw new NotSupportedException("Writing to a file inside a pkg/zip is not supported.");
                return OpenFileCached(uri, zipUri, fileInZip);
            }
            // all we need is a path, no need for anything specific..
            var uriString = uri.OriginalString;
            uriString = uriString.StartsWith("file:///") ? uriString.Substring("file:///".Length) : uriString;
            var fileInfo = new FileInfo(uriString);
            return fileInfo.Open(mode, access, fileShare);
        }

        private static Stream OpenFileCached(Uri uri, Uri zipUri, string fileInZip)
        {
            lock (ZipFileCache)
            {
                var uriString = uri.ToString();
                if (!ZipFileCache.ContainsKey(uriString))
                {
                    // A target that is itself an archive is returned directly and never cached.
                    // Extraction happens inside the lock, so concurrent opens wait for each other.
                    if (fileInZip.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase) || fileInZip.EndsWith(".pkg", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return OpenFileInZip(zipUri, fileInZip);
                    }
                    else
                    {
                        using (var fileInZipStream = OpenFileInZip(zipUri, fileInZip))
                        using (var ms = new MemoryStream())
                        {
                            fileInZipStream.CopyTo(ms);
                            ZipFileCache[uriString] = ms.ToArray();
                            _zipFileCacheSize += ZipFileCache[uriString].Length;
                        }
                    }
                }
                // Every call gets its own MemoryStream, with its own position, over the cached
                // bytes.
                return new MemoryStream(ZipFileCache[uriString]);
            }
        }

        public static void ClearZipFileCache()
        {
            lock (ZipFileCache)
            {
                ZipFileCache.Clear();
                _zipFileCacheSize = 0;
            }
        }

        private static Stream OpenFileInZip(Uri zipUri, string fileInZip)
        {
            // The archive is opened through Open, so it may itself be http, res or nested.
            // Disposing it afterwards is possible because the extracted file has already been
            // copied into a MemoryStream.
            using (var zipStream = Open(zipUri))
            {
                return OpenFileInZip(zipStream, fileInZip);
            }
        }

        private static bool GetZipUri(Uri uri, out Uri zipUri, out string fileInZip)
        {
            var uriString = uri.OriginalString;

            var i = GetZipIndex(uriString);
            if (i == -1)
            {
                zipUri = null;
                fileInZip = null;
                return false;
            }

            zipUri = new Uri(uriString.Substring(0, i + 4));
            fileInZip = uriString.Substring(i + 5).Replace('\\', '/');
            return true;

        }

        private static int GetZipIndex(string uriString)
        {
            var pkgIndex = GetIndexWithSlash(uriString, ".pkg");
            var zipIndex = GetIndexWithSlash(uriString, ".zip");

            if (pkgIndex == -1 && zipIndex == -1)
                return -1;

            // The earliest archive in the path wins; int.MaxValue keeps a missing extension out of
            // the minimum. Example: in "x.pkg/y.zip/z" the .pkg index is chosen.
            return Math.Min(
                    pkgIndex == -1 ? int.MaxValue : pkgIndex,
                    zipIndex == -1 ? int.MaxValue : zipIndex
                    );
        }

        private static int GetIndexWithSlash(string search, string ext)
        {
            // A forward-slash match is tried first, so it wins even over an earlier backslash
            // match. The search ignores case.
            var i = search.IndexOf(ext + "/", StringComparison.InvariantCultureIgnoreCase);
            if (i == -1)
                i = search.IndexOf(ext + "\\", StringComparison.InvariantCultureIgnoreCase);
            return i;
        }

        private static Stream OpenFileInZip(Stream stream, string fileInZip)
        {
            // iteratively look for zip files within zip files
            var pathInNestedZip = string.Empty;
            // The loop runs at least once, since the path starts empty rather than null, so the
            // result is always a fresh MemoryStream. Example: for "inner.zip/doc.txt", pass one
            // extracts "inner.zip" and pass two extracts "doc.txt" from it, then the path becomes
            // null.
            while (pathInNestedZip != null)
            {
                var i = GetZipIndex(fileInZip);

                if (i == -1)
                {
                    pathInNestedZip = null;
                }
                else
                {
                    // ".zip/".Length also fits a .pkg split, since both are the same length.
                    pathInNestedZip = fileInZip.Substring(i + ".zip/".Length);
                    fileInZip = fileInZip.Substring(0, i + ".zip".Length);
                }

                var zip = new ZipArchive(stream);
                // Entry names are compared after separators and "." segments are normalized,
                // ignoring case.
                var entry = zip.Entries.FirstOrDefault(zae => PathEquals(zae.FullName, fileInZip));
                if (entry == null)
                    throw new ArgumentException(fileInZip + " does not exist in zip");

                stream = new MemoryStream();
                ExtractToStream(zip, entry, stream);
                stream.Seek(0, SeekOrigin.Begin);

                fileInZip = pathInNestedZip;

            }

            return stream;

        }

        private static Stream OpenHttp(Uri uri)
        {
            var req = new WebClient();
            // Returns the response stream; the caller disposes it.
            return req.OpenRead(uri);
        }

        private static Stream OpenAssemblyResource(Uri uri)
        {
            Uri zipUri;
            string fileInZip;
            if (GetZipUri(uri, out zipUri, out fileInZip))
                return OpenFileInZip(zipUri, fileInZip);

            // resource let us get an embedded resource
            // res://assemblyname/namespace/namespace/resource
            // eg
            // res://Umbraco.Platform/Umbraco.Platform.Resources.Xslt.Tests.csproj.build.targets

            var assemblyName = uri.OriginalString.Substring(uri.Scheme.Length + 3, uri.Host.Length);
            var resourceName = assemblyName + uri.AbsolutePath.Replace('/', '.');

            Assembly assembly;
            try
            {
                // A load failure surfaces as FileNotFoundException, with the original exception
                // kept as inner exception.
                assembly = Assembly.Load(assemblyName);
            }
            catch (Exception e)
            {
                throw new FileNotFoundException("failed to load assembly " + assemblyName, e);
            }

            // A null result means the assembly has no resource of that name.
            var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
                throw new FileNotFoundException("failed to load resource " + uri.AbsolutePath + " from assembly " + assemblyName);

            return stream;
        }

        public static void ExtractToStream(ZipArchive zipArchive, ZipArchiveEntry entry, Stream destination)
        {
            // The entry is looked up again by FullName, and the bytes are copied at the
            // destination's current position without rewinding it.
            using (var source = zipArchive.GetEntry(entry.FullName).Open())
            {
                source.CopyTo(destination);
            }
        }

        #region Paths Compare

        /// <summary>
        /// Trims the path and normalizes the directory separators.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The normalized path.</returns>
        private static string TrimPath(string path)
        {
            // Slashes become backslashes, repeated separators collapse, and "\.\" segments are
            // removed. Example: "a//./b" becomes "a\b". A leading "./" stays, since no separator
            // comes before it.
            path = path.Replace("/", "\\");

            while (path.IndexOf("\\\\", StringComparison.Ordinal) > -1)
                path = path.Replace("\\\\", "\\");

            while (path.IndexOf("\\.\\", StringComparison.Ordinal) > -1)
                path = path.Replace("\\.\\", "\\");

            return path;
        }

        /// <summary>
        /// Compares two file system paths using the current culture's ignore-case comparer.
        /// </summary>
        /// <param name="path1">The first path.</param>
        /// <param name="path2">The second path.</param>
        /// <returns>A value indicating whether the two paths are equal.</returns>
        private static bool PathEquals(string path1, string path2)
        {
            // The comparison ignores case using the current culture, not ordinal rules.
            return TrimPath(path1).Equals(TrimPath(path2), StringComparison.CurrentCultureIgnoreCase);
        }

        #endregion
    }
}
