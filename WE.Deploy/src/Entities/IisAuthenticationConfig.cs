/*
 * One IIS authentication method, switched on or off, read from XML attributes. Enabled is true
 * when the attribute is absent.
 */
using System.Xml.Serialization;

namespace WE.Deploy.Entities;

public class IisAuthenticationConfig
{
    [XmlAttribute]
    public bool Enabled { get; set; }

    [XmlAttribute]
    public IisAuthenticationMethod Type { get; set; }

    public IisAuthenticationConfig()
    {
        Enabled = true;
    }

    /// <summary>
    /// Value equality on Enabled and Type, consistent with GetHashCode, so two configs with the
    /// same settings compare equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        var iisAuthenticationConfig = obj as IisAuthenticationConfig;
        return iisAuthenticationConfig != null &&
               Enabled == iisAuthenticationConfig.Enabled &&
               Type == iisAuthenticationConfig.Type;
    }

    public override int GetHashCode()
    {
        return Enabled.GetHashCode() + Type.GetHashCode();
    }
}
