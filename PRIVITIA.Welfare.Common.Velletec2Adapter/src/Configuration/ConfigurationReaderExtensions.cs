/*
 * Null-checked extension methods over the legacy IConfigurationReader2 that give the adapter Try
 * and Get forms of its lookups. The Try lookups rest on TryGetItem, which turns the indexer's
 * InvalidKeyException into a false result. The Get forms let the reader's own exceptions through.
 * The typed getters pass the key to the reader's Read methods unchanged.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    public static class ConfigurationReaderExtensions
    {
        public static bool TryGetItem(this IConfigurationReader2 reader, string key, out IConfigurationItem item)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            try
            {
                // Only InvalidKeyException becomes false; any other exception from the indexer
                // reaches the caller.
                item = reader[key];
                return true;
            }
            catch (InvalidKeyException)
            {
                item = null;
                return false;
            }
        }

        public static bool TryGetItems(this IConfigurationReader2 reader, string key, out IEnumerable<ConfigurationItem> items)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            // The lookup goes through TryGetItem, so an unknown key returns false with items set
            // to null, and a found key returns true with whatever Items holds.
            if (!reader.TryGetItem(key, out var item))
            {
                items = null;
                return false;
            }

            items = item.Items;
            return true;
        }

        public static bool TryGetItems(this IConfigurationReader2 reader, IConfigurationItem item, out IEnumerable<IConfigurationItem> items)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            // This overload does no lookup and returns true on every call, handing back the given
            // item's children.
            items = item.Items;
            return true;
        }

        public static IEnumerable<IConfigurationItem> GetItems(this IConfigurationReader2 reader, string key)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            // The indexer is used directly, so a missing key throws instead of giving an empty
            // sequence.
            return reader[key].Items;
        }

        public static string GetString(this IConfigurationReader2 reader, string key)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            return reader.ReadString(key);
        }

        public static bool TryGetUri(this IConfigurationReader2 reader, string key, out Uri uri)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            return reader.TryReadUri(key, out uri);
        }

        public static Uri GetUri(this IConfigurationReader2 reader, string key)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            return reader.ReadUri(key);
        }

        public static bool GetBool(this IConfigurationReader2 reader, string key)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            return reader.ReadBool(key);
        }

        public static int GetInt(this IConfigurationReader2 reader, string key)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            return reader.ReadInt(key);
        }
    }
}
