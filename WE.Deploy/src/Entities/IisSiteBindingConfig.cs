/*
 * One IIS site binding read from XML attributes. Type is stored lower-case, and a bare port number
 * in BindingInformation is expanded to the "*:port:" form, so bindings written either way compare
 * equal. Port parses the number back out. Equality covers the binding string, the type and the
 * certificate hash.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace WE.Deploy.Entities;

public class IisSiteBindingConfig
{
    private string _bindingInformation;
    private string _type;

    [XmlAttribute("Type")]
    public string Type
    {
        get => _type;
        set => _type = value?.ToLowerInvariant();
    }

    [XmlAttribute("BindingInformation")]
    public string BindingInformation
    {
        get => _bindingInformation;
        set
        {
            if (value != null && Regex.IsMatch(value, "^[0-9]+$"))
            {
                _bindingInformation = $"*:{value}:";
            }
            else
            {
                _bindingInformation = value;
            }
        }
    }

    [XmlAttribute("SiteType")]
    public IisSiteType SiteType { get; set; }

    [XmlIgnore]
    public int Port
    {
        // Takes the first run of digits between two colons, so "*:8080:" gives 8080. Throws
        // DeployConfigException when no such part exists. int.Parse throws when the digits exceed
        // the int range.
        get
        {
            var match = Regex.Match(BindingInformation, ":([0-9]+):");
            if (!match.Success || match.Groups.Count < 2)
            {
                throw new DeployConfigException($"Unable to get port from BindingInformation {BindingInformation}");
            }

            return int.Parse(match.Groups[1].Value);
        }
    }

    [XmlIgnore] public byte[] CertificateHash { get; set; }

    public override string ToString()
    {
        return string.Format("[IisSiteBindingConfig Type={0} BindingInformation={1} SiteType={2}]", Type,
            BindingInformation, SiteType);
    }

    /// <summary>
    /// Only the hash length is used, which still agrees with Equals because equal hashes have equal
    /// length. Throws if BindingInformation or Type is null.
    /// </summary>
    public override int GetHashCode()
    {
        return BindingInformation.GetHashCode() + Type.GetHashCode() +
               (CertificateHash?.Length ?? 0);
    }

    public override bool Equals(object obj)
    {
        var bindingConfig = obj as IisSiteBindingConfig;
        // A null certificate hash is treated as empty, so null and a zero-length array are equal.
        return bindingConfig != null && BindingInformation == bindingConfig.BindingInformation &&
               Type == bindingConfig.Type &&
               (CertificateHash ?? new byte[0]).SequenceEqual(bindingConfig.CertificateHash ?? new byte[0]);
    }
}
