/*
 * Starts a DataItem.Builder preloaded with an existing item's section, key and value, so a changed
 * copy can be built.
 */
using Velletec.TSS.Client.Abstractions;
using Velletec.TSS.Client.Entities;

namespace Velletec.TSS.Client.Extensions
{
    internal static class DataItemExtensions
    {
        public static DataItem.Builder BuildUpon(this IDataItem dataItem) => new DataItem.Builder(dataItem);
    }
}
