using System;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// Reads typed configuration values by key.
    /// </summary>
    public interface IConfigurationReader
    {
        bool ContainsKey(string key);

        string ReadString(string key);
        Uri ReadUri(string keyOrAddress);
        bool ReadBool(string key);
        int ReadInt(string key);

        bool TryGetString(string key, out string value);
        bool TryGetBool(string key, out bool value);
        bool TryGetInt(string key, out int value);
        bool TryReadUri(string keyOrAddress, out Uri uri);
    }

    /// <summary>
    /// Reads configuration values and the configuration items (with their children) behind them.
    /// </summary>
    public interface IConfigurationReader2 : IConfigurationReader
    {
        /// <summary>
        /// Gets the item of the key; throws InvalidKeyException when the key does not exist.
        /// </summary>
        ConfigurationItem this[string key] { get; }

        bool TryGetItem(string key, out ConfigurationItem item);
    }
}
