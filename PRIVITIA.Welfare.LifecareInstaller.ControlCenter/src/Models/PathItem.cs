/*
 * Wraps a path setting from either of two stores, TSS or META, in one bindable shape. Each
 * constructor copies the name, key and raw path from its source, keeps a reference to that source,
 * and leaves the other source reference null.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Setup;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class PathItem : ObservableObject
    {
        public enum StorageType
        {
            TSS,
            META,
        };

        public string Name { get; }
        public string Key { get; }
        public string SubSystem { get; set; }
        public string RawPath { get; }
        public string FriendlyPath { get; set; }
        public StorageType Storage { get; set; }
        public TssDataItem TssDataItem;
        public IConfigurationItem MetaDataItem;

        /// <summary>
        /// For a TSS item the key also serves as the name, and FriendlyPath starts empty, unlike
        /// the META constructor, which sets it to the raw path.
        /// </summary>
        public PathItem(StorageType storage, TssDataItem tssDataItem)
        {
            this.Name = tssDataItem.Key;
            this.Key = tssDataItem.Key;
            this.RawPath = tssDataItem.Value;
            this.SubSystem = "";
            this.Storage = storage;
            this.TssDataItem = tssDataItem;
            this.FriendlyPath = "";
            this.MetaDataItem = null;
        }

        /// <summary>
        /// GetString is called twice, so RawPath and FriendlyPath both start out as the item's
        /// string value.
        /// </summary>
        public PathItem(StorageType storage, IConfigurationItem metaDataItem)
        {
            this.Name = metaDataItem.Name;
            this.Key = metaDataItem.Key;
            this.RawPath = metaDataItem.GetString();
            this.SubSystem = "";
            this.Storage = storage;
            this.TssDataItem = null;
            this.FriendlyPath = metaDataItem.GetString();
            this.MetaDataItem = metaDataItem;
        }
    }
}
