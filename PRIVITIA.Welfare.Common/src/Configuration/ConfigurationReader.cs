using System;
using System.Globalization;
using System.Threading;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Reads the configuration values of a domain, in a UI culture, from the configuration root
    /// the ConfigurationManager's root factory gives for them. Values of the system domain are
    /// seen through the domain (fallback); ConfigurationDomainReader reads the domain's own values only.
    /// </summary>
    public class ConfigurationReader : IConfigurationReader2
    {
        readonly IConfigurationDomain _domain;
        readonly CultureInfo _uICulture;
        readonly IConfigurationRoot _root;
        readonly IVersionReader _versionReader;

        public ConfigurationReader(IConfigurationDomain domain)
            : this(domain, Thread.CurrentThread.CurrentUICulture)
        {
        }

        public ConfigurationReader(IConfigurationDomain domain, CultureInfo uICulture)
            : this(domain, uICulture ?? Thread.CurrentThread.CurrentUICulture, null, null)
        {
        }

        public ConfigurationReader(IConfigurationDomain domain, CultureInfo uICulture, IConfigurationRoot root, IVersionReader versionReader)
        {
            _domain = domain ?? throw new ArgumentNullException(nameof(domain));
            _uICulture = uICulture ?? Thread.CurrentThread.CurrentUICulture;
            _root = root ?? ConfigurationManager.ConfigurationRootFactory.GetConfigurationRoot(domain, _uICulture, true);
            _versionReader = versionReader;
        }

        public IConfigurationDomain Domain => _domain;

        public CultureInfo UICulture => _uICulture;

        public IVersionReader VersionReader => _versionReader;

        /// <summary>
        /// The root node holding all values read so far.
        /// </summary>
        public ConfigurationItem Root => _root.Root;

        public int ValueCount => _root.ValueCount;

        /// <summary>
        /// Gets the item of the key; throws InvalidKeyException when the key does not exist.
        /// </summary>
        public ConfigurationItem this[string key]
        {
            get
            {
                ConfigurationItem item;
                if (!TryGetItem(key, out item))
                {
                    throw new InvalidKeyException(string.Format("Configuration key '{0}' does not exist in domain '{1}'", key, _domain.DomainId));
                }
                return item;
            }
        }

        public bool ContainsKey(string key)
        {
            return !string.IsNullOrEmpty(key) && _root.ContainsKey(key);
        }

        public bool TryGetItem(string key, out ConfigurationItem item)
        {
            item = string.IsNullOrEmpty(key) ? null : _root.GetConfigurationItem(key);
            return item != null;
        }

        public string ReadString(string key)
        {
            return this[key].GetString();
        }

        public string ReadHtml(string key)
        {
            return this[key].GetHtml();
        }

        public bool ReadBool(string key)
        {
            return this[key].GetBool();
        }

        public int ReadInt(string key)
        {
            return this[key].GetInt();
        }

        public DateTime ReadDateTime(string key)
        {
            return this[key].GetDateTime();
        }

        /// <summary>
        /// Reads the address of a key, or resolves a mak:// address, through Public.Address values.
        /// </summary>
        public Uri ReadUri(string keyOrAddress)
        {
            return new AddressReader(this).Read(keyOrAddress);
        }

        public bool TryGetString(string key, out string value)
        {
            return TryGet(key, item => item.GetString(), out value);
        }

        public bool TryGetBool(string key, out bool value)
        {
            return TryGet(key, item => item.GetBool(), out value);
        }

        public bool TryGetInt(string key, out int value)
        {
            return TryGet(key, item => item.GetInt(), out value);
        }

        public bool TryReadUri(string keyOrAddress, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrEmpty(keyOrAddress) || (!keyOrAddress.Contains("://") && !ContainsKey(keyOrAddress)))
            {
                return false;
            }

            try
            {
                return new AddressReader(this).TryReadUri(keyOrAddress, out uri);
            }
            catch (ConfigurationException)
            {
                // a mak:// address naming a Public.Address that does not exist
                uri = null;
                return false;
            }
        }

        bool TryGet<T>(string key, Func<ConfigurationItem, T> get, out T value)
        {
            value = default(T);

            ConfigurationItem item;
            if (!TryGetItem(key, out item))
            {
                return false;
            }

            try
            {
                value = get(item);
                return true;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentNullException)
            {
                // the item is of another type, or its text does not parse as T
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Drops the cached configuration values of a domain.
        /// </summary>
        public static void Reset(IConfigurationDomain domain)
        {
            ConfigurationManager.ConfigurationRootFactory.Reset(domain);
        }

        /// <summary>
        /// Drops the cached values of a domain and culture below the key filter's prefix.
        /// </summary>
        public static void Reset(IConfigurationDomain domain, CultureInfo culture, string keyFilter)
        {
            ConfigurationManager.ConfigurationRootFactory.Reset(domain, culture, keyFilter);
        }
    }
}
