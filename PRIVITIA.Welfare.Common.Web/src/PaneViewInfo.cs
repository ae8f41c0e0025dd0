/*
 * Describes a page layout for XmlSerializer, with every type in one XML namespace. A PaneViewInfo
 * root holds column entries, each column holds panes, and each pane holds key/value attributes.
 * Every value is a public string field, so sizes and colours stay as unparsed text.
 */
using System.Xml.Serialization;

// In a namespace of its own (its XML namespace's name): a global-namespace Attribute would hide System.Attribute
namespace PRIVITIA.Welfare.Web.Controls {

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PRIVITIA.Welfare.Web.Controls/PaneViewInfo.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://PRIVITIA.Welfare.Web.Controls/PaneViewInfo.xsd", IsNullable=false)]
public partial class PaneViewInfo {
    
    /// <summary>
    /// Serialized as repeated PaneItemInfoList elements directly under the root, one per column,
    /// with no wrapping array element.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("PaneItemInfoList")]
    public PaneItemInfo[] PaneItemInfoList;

    public string Orientation;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PRIVITIA.Welfare.Web.Controls/PaneViewInfo.xsd")]
public partial class PaneItemInfo {
    
    public string CssClass;
    
    /// <summary>
    /// Height and Width are plain text, so a unit such as px or % passes through unchanged.
    /// </summary>
    public string Height;
    
    public string Width;
    
    public string BgColor;
    
    public string BackImage;
    
    /// <summary>
    /// Panes repeat as sibling PaneInfoList elements inside their column, again with no wrapper.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("PaneInfoList")]
    public PaneInfo[] PaneInfoList;
    
    public string ColumnId;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PRIVITIA.Welfare.Web.Controls/PaneViewInfo.xsd")]
public partial class PaneInfo {
    
    public string Type;
    
    public string Assembly;
    
    public string Url;
    
    public string BackImage;
    
    public string HeaderText;
    
    public string HeaderIcon;
    
    /// <summary>
    /// Each entry becomes an Attributes element with Key and Value child elements.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("Attributes")]
    public Attribute[] Attributes;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://PRIVITIA.Welfare.Web.Controls/PaneViewInfo.xsd")]
public partial class Attribute {
    
    public string Key;
    
    public string Value;
}
}
