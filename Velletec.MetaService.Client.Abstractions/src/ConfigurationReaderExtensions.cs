/*
 * Shortcuts over IConfigurationReader: the raw string value of one item.
 */
using System;
using System.Threading.Tasks;

namespace Velletec.MetaService.Client.Abstractions
{
    public static class ConfigurationReaderExtensions
    {
        /// <summary>
        /// A missing key gives (false, null); a present key gives true and the item's value.
        /// </summary>
        public static async Task<(bool found, string value)> TryGetStringAsync(this IConfigurationReader reader, string key)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));

            var (found, item) = await reader.TryGetItemAsync(key).ConfigureAwait(false);
            return found ? (true, item?.Value) : (false, null);
        }
    }
}
