/*
 * Wraps another package repository and keeps each package, file and installation config it returns
 * as a byte array in memory, so each distinct request reaches the wrapped repository once. Every
 * getter builds a string key from its arguments and fills its own dictionary through ReadToEnd
 * when the key is missing. It then hands back a new MemoryStream over the stored bytes. The three
 * dictionaries are separate, so a file and a config requested with the same arguments are cached
 * apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WE.Deploy.Interfaces.DAL;

namespace WE.Deploy.DAL
{
    /// <summary>
    /// Caches the requested packages, files and installation configurations into memory. 
    /// </summary>
    public class CachePackageRepository : IPackageRepository
    {
        private readonly IPackageRepository _packageRepository;
        private readonly Dictionary<string, byte[]> _packageStreams;
        private readonly Dictionary<string, byte[]> _fileStreams;
        private readonly Dictionary<string, byte[]> _installationConfigStreams;

        /// <summary>
        /// Constructor for instantiating a data access implementation.
        /// </summary>
        public CachePackageRepository(IPackageRepository packageRepository)
        {
            if (packageRepository == null)
            {
                throw new ArgumentNullException(nameof(packageRepository));
            }
            
            _packageRepository = packageRepository;
            _packageStreams = new Dictionary<string, byte[]>();
            _fileStreams = new Dictionary<string, byte[]>();
            _installationConfigStreams = new Dictionary<string, byte[]>();
        }

        /// <inheritdoc />
        public Stream GetPackageStream(string package, string build)
        {
            // The key joins the arguments with dashes, so package "core" and build "42" give
            // "core-42".
            var key = $"{package}-{build}";
            if (!_packageStreams.ContainsKey(key))
            {
                // The inner stream is disposed here once it has been copied, so only the byte
                // array outlives it.
                using (var stream = _packageRepository.GetPackageStream(package, build))
                {
                    _packageStreams[key] = ReadToEnd(stream);
                }
            }
            
            // A null from the inner repository is cached as null and returned again on later
            // calls; otherwise each caller gets its own stream over the shared array, starting at
            // position zero.
            return _packageStreams[key] != null ? new MemoryStream(_packageStreams[key]) : null;
        }

        /// <inheritdoc />
        public Stream GetFileStream(string package, string build, string sourcePath, string file)
        {
            var key = $"{package}-{build}-{sourcePath}-{file}";
            if (!_fileStreams.ContainsKey(key))
            {
                using (var stream = _packageRepository.GetFileStream(package, build, sourcePath, file))
                {
                    _fileStreams[key] = ReadToEnd(stream);
                }
            }
            
            return _fileStreams[key] != null ? new MemoryStream(_fileStreams[key]) : null;
        }

        /// <inheritdoc />
        public Stream GetInstallationConfig(string package, string build, string sourcePath, string file)
        {
            var key = $"{package}-{build}-{sourcePath}-{file}";
            if (!_installationConfigStreams.ContainsKey(key))
            {
                using (var stream = _packageRepository.GetInstallationConfig(package, build, sourcePath, file))
                {
                    _installationConfigStreams[key] = ReadToEnd(stream);
                }
            }
            
            return _installationConfigStreams[key] != null ? new MemoryStream(_installationConfigStreams[key]) : null;
        }

        /// <summary>
        /// Copies from the stream's current position to its end; a null stream yields null, so the
        /// miss itself is stored and not retried.
        /// </summary>
        private static byte[] ReadToEnd(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }
            
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
