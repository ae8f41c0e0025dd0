/*
 * Resolves license files by key, reading them either from an encrypted package on disk or from a
 * license server, and caches them per instance. Lookups from GetLicenses, GetLicense or
 * GetLicenseForDomain go through LicenseCache first. On a miss they use the disk loaders when the
 * package path exists, otherwise the server loaders, which build a URL from LicenseServerUrl, a
 * version cut from PackageLevel, and the keys. Both paths copy the package into memory, decrypt it
 * with the shared static key and IV, open it as a zip archive and build a LicenseFile from the
 * entry matching each key. LicenseCache holds upper-cased keys; ClearCache empties it.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    public class LicenseAction
    {
        #region Constants

        /// <summary>
        /// Shared by every instance and passed as the key to CryptoAction.Decrypt for each package,
        /// whether read from disk or from the server.
        /// </summary>
        public static readonly byte[] LicensesKey = new byte[32];

        /// <summary>
        /// Passed with LicensesKey as the IV on every decryption.
        /// </summary>
        public static readonly byte[] LicensesIv = new byte[16];

        #endregion Constants

        #region Fields

        private readonly string _licenseServerUrl;
        private readonly IConfigurationManager _configurationManager;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Package level given at construction; LicenseVersion derives the server URL version
        /// segment from it.
        /// </summary>
        private string PackageLevel { get; }

        /// <summary>
        /// Encoding handed to every LicenseFile built by this instance.
        /// </summary>
        private Encoding StreamEncoding { get; set; }

        /// <summary>
        /// Keeps only the leading digits when the level is digits, an underscore and six digits.
        /// For example, "123_456789" gives "123" and "1234_567890" gives "1234", while any other
        /// form, such as "12_345678", is returned unchanged.
        /// </summary>
        private string LicenseVersion
        {
            get
            {
                if (Regex.IsMatch(PackageLevel, @"^[0-9]{3}_[0-9]{6}$")) { return PackageLevel.Substring(0, 3); }
                if (Regex.IsMatch(PackageLevel, @"^[0-9]{4}_[0-9]{6}$")) { return PackageLevel.Substring(0, 4); }
                return PackageLevel;
            }
        }

        /// <summary>
        /// Dictionary containing the licenses. dicitionary key is the license key, dictionary value is the license file.
        /// </summary>
        public Dictionary<string, LicenseFile> LicenseCache { get; set; }

        public Uri LicensePackageUri { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// A null configurationManager falls back to ConfigurationManager.Instance. A null
        /// diskLicensePackageUri makes every cache miss go to the server.
        /// </summary>
        public LicenseAction(IConfigurationManager configurationManager, string packageLevel, Uri diskLicensePackageUri, Encoding chosenEncoding, string licenseServerUrl = "https://license-server.example/WE.License.Web")
        {
            LicenseCache = new Dictionary<string, LicenseFile>();

            _configurationManager = configurationManager ?? ConfigurationManager.Instance;
            LicensePackageUri = diskLicensePackageUri;
            _licenseServerUrl = licenseServerUrl;
            PackageLevel = packageLevel;
            StreamEncoding = chosenEncoding;
        }

        /// <summary>
        /// Resolved on each read, in this order: the configured education server address, then a
        /// fixed education-service address if any domain enables the education subsystem, then the
        /// configured default address, and finally the constructor value. Configuration is
        /// consulted only when the manager reports it is initialized.
        /// </summary>
        public string LicenseServerUrl
        {
            get
            {
                if (_configurationManager?.IsInitialized ?? false)
                {
                    var reader = _configurationManager.GetReader(ConfigurationManager.SystemDomainId);

                    if (reader.TryReadUri($"Public.Address.licenseserver_web_edu", out Uri uri))
                    {
                        return uri.ToString();
                    }

                    // Only reached when no education address is configured, so an explicit address
                    // always wins over the fixed one.
                    if (HasEducationSubsystem())
                    {
                        return "https://education-service.example/FeatureService.Yarp/api/v1/getlicense";
                    }

                    if (reader.TryReadUri($"Public.Address.licenseserver_web", out Uri defaultUri))
                    {
                        return defaultUri.ToString();
                    }
                }

                return _licenseServerUrl;
            }
        }

        /// <summary>
        /// True when at least one domain has the education-enabled setting present and set to true;
        /// a missing or false setting does not count.
        /// </summary>
        public bool HasEducationSubsystem()
        {
            return _configurationManager.ListDomains().Any(domain => (_configurationManager.GetDomainReader(domain.DomainId).TryGetBool("LifecareInstaller.Configuration.Systems.bou.Enabled", out var enabled) && enabled));
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Return true if the given package location exists on disk.
        /// </summary>
        public bool HasDiskLicensePackage()
        {
            // A null URI counts as no disk package, which routes loading to the server.
            return LicensePackageUri != null && LicensePackageUri.Exists();
        }

        /// <summary>
        /// Clears the cached licenses.
        /// </summary>
        public void ClearCache()
        {
            LicenseCache.Clear();
        }

        /// <summary>
        /// Returns the license file for the given set of licenseKeys or exception if license is missing.
        /// Given licenses are stored in the cache.
        /// </summary>
        public Dictionary<string, LicenseFile> GetLicenses(List<string> licenseKeys)
        {
            // The source is chosen on every call, so creating or removing the package file between
            // calls switches between disk and server loading.
            if (!HasDiskLicensePackage())
                return GetLicenses(licenseKeys, GetLicensesFromServer);
            else
                return GetLicenses(licenseKeys, GetLicensesFromDisk);
        }

        /// <summary>
        /// Keys are upper-cased and deduplicated, and only keys not already cached are loaded, in a
        /// single request. For example, ["ab","AB","cd"] with "CD" cached gives keys ["AB","CD"]
        /// and loads only ["AB"]. If the loader throws, nothing is added to the cache and the
        /// exception propagates. The result is built from the cache, so it holds exactly one entry
        /// per normalized key.
        /// </summary>
        private Dictionary<string, LicenseFile> GetLicenses(List<string> licenseKeys, Func<List<string>, Dictionary<string, LicenseFile>> loadLicensesFunc)
        {
            // Normalize the keys to upper case and remove duplicates.
            licenseKeys = licenseKeys.Select(lK => lK.ToUpper()).Distinct().ToList();

            // Using the linq extension method ToList() given the where extension hasn't been evaluated.
            List<string> licenseKeysToLoad = licenseKeys.Where(lK => !LicenseCache.ContainsKey(lK)).ToList();

            if (licenseKeysToLoad.Count > 0)
            {
                // Load the given licenses, referenced by result's key.
                loadLicensesFunc(licenseKeysToLoad).ForEach(kv =>
                {
                    // Include in cache.
                    LicenseCache[kv.Key] = kv.Value;
                });
            }

            // Return licenses to retain order.
            return licenseKeys.ToDictionary(lK => lK, lK => LicenseCache[lK]);
        }

        /// <summary>
        /// Returns the license file for the domain or exception if the license key is missing, or if the license file is missing.
        /// </summary>
        public LicenseFile GetLicenseForDomain(string domain)
        {
            // Throws CommonException from GetLicenseKey before any loading if the domain has no
            // key or an empty one.
            string licenseKey = GetLicenseKey(domain);

            // Return the license.
            return GetLicense(licenseKey);
        }

        /// <summary>
        /// Returns the license file for the given licenseKey or exception if license is missing.
        /// Given licenseKey is stored in the cache.
        /// </summary>
        public LicenseFile GetLicense(string licenseKey)
        {
            // Upper-cased so the cache key matches those stored by GetLicenses.
            licenseKey = licenseKey.ToUpper();
            if (LicenseCache.ContainsKey(licenseKey))
            {
                return LicenseCache[licenseKey];
            }

            // Loads just this key and caches it even if it was fetched from the server, so later
            // calls with the same key never reload.
            LicenseFile licenseFile = HasDiskLicensePackage() ? GetLicenseFromDisk(licenseKey) : GetLicenseFromServer(licenseKey);
            LicenseCache[licenseKey] = licenseFile;

            return licenseFile;
        }

        private static byte[] GetDataFromEncryptedStream(Stream encryptedStream)
        {
            return CryptoAction.Decrypt(encryptedStream, LicensesKey, LicensesIv);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Non-throwing check: false when the setting is missing or empty, the same two cases in
        /// which GetLicenseKey throws.
        /// </summary>
        public bool HasLicenseKey(string domainId)
        {
            if (_configurationManager.GetReader(domainId).TryGetString("Common.Domain.LicenseKey", out string licenseKey)
                && !string.IsNullOrEmpty(licenseKey))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Missing and empty keys throw different messages, so a caller can tell an absent setting
        /// from an unset value.
        /// </summary>
        public string GetLicenseKey(string domainId)
        {
            if (!_configurationManager.GetReader(domainId).TryGetString("Common.Domain.LicenseKey", out string licenseKey))
            {
                throw new CommonException<LicenseAction>("Meta key 'Common.Domain.LicenseKey' is missing");
            }
            if (string.IsNullOrEmpty(licenseKey))
            {
                throw new CommonException<LicenseAction>("LicenseKey is not set for domain '" + domainId + "'");
            }

            return licenseKey;
        }

        #region Disk

        /// <summary>
        /// Gets the license packages for the current license level, from disk.
        /// </summary>
        private Stream GetLicensesPackageFromDisk()
        {
            // Reports the configured path, or an empty one if none is set, in the exception.
            if (!HasDiskLicensePackage())
            {
                var path = LicensePackageUri != null ? LicensePackageUri.ToString() : string.Empty;
                throw new LicenseException($"Can't find license package ({path}).");
            }

            // The file is copied into a rewound MemoryStream so the file handle is released before
            // decryption. The caller owns and disposes the returned stream.
            using (var licensesFile = LicensePackageUri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var memoryStream = new MemoryStream();
                licensesFile.CopyTo(memoryStream);
                memoryStream.Seek(0, SeekOrigin.Begin);
                return memoryStream;
            }
        }

        /// <summary>
        /// Returns the license file with the corresponding license key.
        /// </summary>
        private LicenseFile GetLicenseFromDisk(string licenseKey)
        {
            // The whole package is re-read and decrypted on each call, even when only one key is
            // wanted.
            using (Stream licensesStream = GetLicensesPackageFromDisk())
            {
                return GetLicenseFromStream(licensesStream, licenseKey, StreamEncoding);
            }
        }

        /// <summary>
        /// Returns the license files with the corresponsing license keys.
        /// </summary>
        private Dictionary<string, LicenseFile> GetLicensesFromDisk(List<string> licenseKeys)
        {
            // Reads and decrypts the package once for the whole list of keys.
            using (Stream licensesStream = GetLicensesPackageFromDisk())
            {
                return GetLicensesFromStream(licensesStream, licenseKeys, StreamEncoding);
            }
        }

        #endregion Disk

        #region Service

        /// <summary>
        /// Returns the license file with the corresponding license key from the license server.
        /// </summary>
        private LicenseFile GetLicenseFromServer(string licenseKey)
        {
            // Sends a one-key request, so the server package should hold only that license.
            var licenseKeys = new List<string> { licenseKey };

            string licenseVersion = LicenseVersion;
            using (Stream licensesStream = GetLicensesPackageFromServer(licenseVersion, licenseKeys))
            {
                return GetLicenseFromStream(licensesStream, licenseKey, StreamEncoding);
            }
        }

        /// <summary>
        /// Returns the license files with the corresponsing license keys from the license server.
        /// </summary>
        private Dictionary<string, LicenseFile> GetLicensesFromServer(List<string> licenseKeys)
        {
            using (Stream licensesStream = GetLicensesPackageFromServer(LicenseVersion, licenseKeys))
            {
                return GetLicensesFromStream(licensesStream, licenseKeys, StreamEncoding);
            }
        }

        /// <summary>
        /// Gets the license package for the given configuration level, from the license server.
        /// </summary>
        private Stream GetLicensesPackageFromServer(string version, IEnumerable<string> licenseKeys)
        {
            // Ensure modern TLS versions are allowed (.NET 4.8 may default to TLS 1.0)
            ServicePointManagerExtensions.EnsureModernProtocols();

            // The keys go into the URL path joined by ';'. From 17 keys on, the first 16 are
            // followed by '/' and the rest. For example, 18 keys give "K1;…;K16/K17;K18", and the
            // URL is "{LicenseServerUrl}/{version}/{keys}".
            var licenseKeysArray = licenseKeys.ToArray();
            string licensesKeysString;
            if (licenseKeysArray.Length < 17)
            {
                licensesKeysString = String.Join(";", licenseKeysArray);
            }
            else
            {
                licensesKeysString = String.Join(";", licenseKeysArray.Take(16));
                licensesKeysString += "/" + String.Join(";", licenseKeysArray.Skip(16));
            }

            // LicenseServerUrl is read here, so configuration changes take effect on the next
            // request.
            var licensesFileUri = new Uri($"{LicenseServerUrl}/{version}/{licensesKeysString}");
            var webClient = new WebClient();

            try
            {
                using (var licensesFile = webClient.OpenRead(licensesFileUri))
                {
                    var memoryStream = new MemoryStream();
                    licensesFile.CopyTo(memoryStream);
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    return memoryStream;
                }
            }
            catch (WebException webException)
            {
                // A 400 response with a non-empty body uses that body as the message, followed by
                // the URL.
                var httpWebResponse = (HttpWebResponse)webException.Response;
                if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.BadRequest)
                {
                    Stream responseStream = httpWebResponse.GetResponseStream();

                    if (responseStream != null)
                    {
                        using (var streamReader = new StreamReader(responseStream))
                        {
                            string responseContent = streamReader.ReadToEnd();
                            if (!string.IsNullOrEmpty(responseContent))
                            {
                                throw new LicenseException($"{responseContent}. {licensesFileUri}", webException);
                            }
                        }
                    }
                }

                // Any other WebException, including a 400 with an empty body or no response, gets
                // this generic message. A LicenseException thrown above is not caught by the next
                // catch clause because it was raised inside a catch block.
                throw new LicenseException($"Bad response from license server. {licensesFileUri}", webException);
            }
            catch (Exception ex)
            {
                // Wraps every other failure, such as stream copy errors, with the requested URL.
                throw new LicenseException($"Unhandled exception when getting license from server. {licensesFileUri}", ex);
            }
        }

        #endregion Service

        #region Package

        /// <summary>
        /// Decrypts the stream, then looks up one key. A missing entry raises a LicenseException
        /// whose message is the key, which is rewrapped here as "Couldn't find license (KEY)."
        /// </summary>
        private LicenseFile GetLicenseFromStream(Stream licensesStream, string licenseKey, Encoding chosenEncoding)
        {
            byte[] licensesData = GetDataFromEncryptedStream(licensesStream);

            try
            {
                return GetLicenseFromLicensesData(licensesData, licenseKey, chosenEncoding);
            }
            catch (LicenseException licenseException)
            {
                throw new LicenseException("Couldn't find license (" + licenseException.Message + ").");
            }
        }

        /// <summary>
        /// Decrypts once and tries every key, collecting failures instead of stopping at the first
        /// one. It is all-or-nothing: any missing key throws, so no license from the batch reaches
        /// the cache.
        /// </summary>
        private Dictionary<string, LicenseFile> GetLicensesFromStream(Stream licensesStream, List<string> licenseKeys, Encoding chosenEncoding)
        {
            byte[] licensesData = GetDataFromEncryptedStream(licensesStream);

            var licenseFiles = new Dictionary<string, LicenseFile>();
            var exceptionMessages = new List<string>();
            foreach (var licenseKey in licenseKeys)
            {
                try
                {
                    licenseFiles.Add(licenseKey, GetLicenseFromLicensesData(licensesData, licenseKey, chosenEncoding));
                }
                catch (LicenseException licenseException)
                {
                    exceptionMessages.Add(licenseException.Message);
                }
            }

            // The plural follows the failure count. For example, one missing key "A" gives
            // "Couldn't find license (A)." and two missing keys give "Couldn't find licenses (A,
            // B).".
            if (exceptionMessages.Any())
                throw new LicenseException("Couldn't find license" + (exceptionMessages.Count == 1 ? string.Empty : "s") + " (" + String.Join(", ", exceptionMessages) + ").");

            return licenseFiles;
        }

        /// <summary>
        /// Opens the decrypted bytes as a zip archive and picks the first entry whose file name,
        /// without its directory, matches the key's file name, ignoring case. A LicenseException
        /// carrying only the key is thrown when nothing matches.
        /// </summary>
        private LicenseFile GetLicenseFromLicensesData(byte[] licensesData, string licenseKey, Encoding chosenEncoding)
        {
            string licenseFileName = LicenseFile.GetLicenseFileName(licenseKey);

            using (var cachedLicensesMemoryStream = new MemoryStream(licensesData))
            {
                // leaveOpen is true, so the memory stream's own using block controls its lifetime.
                ZipArchive zipArchive = new ZipArchive(cachedLicensesMemoryStream, ZipArchiveMode.Read, true);

                ZipArchiveEntry zipArchiveEntry = zipArchive.Entries.FirstOrDefault(zfe => licenseFileName.Equals(zfe.Name, StringComparison.InvariantCultureIgnoreCase));
                if (zipArchiveEntry == null)
                {
                    throw new LicenseException(licenseKey);
                }

                // The LicenseFile is built while this stream is still open; it is disposed once
                // the constructor returns.
                using (var extractedLicenseStream = new MemoryStream())
                {
                    ExtractToStream(zipArchive, zipArchiveEntry, extractedLicenseStream);
                    extractedLicenseStream.Seek(0, SeekOrigin.Begin);
                    // Rewound beforehand because ExtractToStream leaves the position at the end of
                    // the copied data.
                    return new LicenseFile(extractedLicenseStream, chosenEncoding);
                }
            }
        }

        #endregion Package

        /// <summary>
        /// Extract the content of a ZipArchiveEntry into a Stream
        /// </summary>
        public static void ExtractToStream(ZipArchive zipArchive, ZipArchiveEntry entry, Stream destination)
        {
            // Opens the entry again through the archive by its Name and copies the decompressed
            // content into destination, starting at destination's current position.
            using (Stream stream = zipArchive.GetEntry(entry.Name).Open())
            {
                stream.CopyTo(destination);
            }
        }

        #endregion Private Methods
    }
}
