/*
 * XML shape of an IIS application pool. The defaults are runtime "v4.0", recycle time "03:00:00"
 * and no directory permissions. Name, user, password and directory base are XmlIgnore and set in
 * code.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WE.Deploy.Entities;

[XmlRoot("IisAppPool")]
public class IisAppPoolConfig
{
    /// <summary>
    /// Value is the element text and WriteOnce an attribute, as in &lt;Enable32Bit
    /// WriteOnce="true"&gt;true&lt;/Enable32Bit&gt;.
    /// </summary>
    public class Item<T>
    {
        [XmlAttribute] public bool WriteOnce { get; set; }

        [XmlText] public T Value { get; set; }
    }

    public string RuntimeVersion { get; set; }

    private Item<bool> _enable32Bit;

    public Item<bool> Enable32Bit
    {
        // When unset, this returns a fresh default Item (Value false, WriteOnce false) that is not
        // stored, so changing it has no effect; assign a new Item instead. IdentityType behaves
        // the same way.
        get => _enable32Bit ?? new Item<bool>();
        set => _enable32Bit = value;
    }

    private Item<IisAppPoolIdentityType> _identityType;

    public Item<IisAppPoolIdentityType> IdentityType
    {
        get => _identityType ?? new Item<IisAppPoolIdentityType>();
        set => _identityType = value;
    }

    public IisPipelineType PipelineType { get; set; }
    public string IdleTimeout { get; set; }
    public string RecycleTime { get; set; }
    public bool LoadUserProfile { get; set; }

    [XmlArray]
    [XmlArrayItem("AccessPermission")]
    public List<AccessPermission> DirectoryPermissions { set; get; }

    [XmlIgnore] public string DirectoryBase { set; get; }

    [XmlIgnore] public string Name { get; set; }
    [XmlIgnore] public string User { get; set; }
    [XmlIgnore] public string Password { set; get; }

    public IisAppPoolConfig()
    {
        RuntimeVersion = "v4.0";
        DirectoryPermissions = new List<AccessPermission>();
        RecycleTime = "03:00:00";
    }

    public override string ToString()
    {
        return string.Format("[IisAppPoolConfig Enable32Bit={0} IdentityType={1}]", Enable32Bit.Value, IdentityType.Value);
    }
}
