/*
 * Reads a license file on top of a parsed configuration file. The constructor reads customer
 * fields from the "KUND" section and the country from "CCC" once, caching them in read-only
 * properties, so later Write calls on the file do not update them. All other IConfigurationFile
 * members forward to the wrapped file. Static helpers check the license key format and derive the
 * license file name from the key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using WE.Deploy.DAL;
using WE.Deploy.Interfaces;

namespace WE.Deploy.Entities;

public class LicenseFile : ILicenseFile, IConfigurationFile
{
    public const string Section_Customer = "KUND";
    public const string FeaturesSectionSuffix = "_FEATURES";
    public const string Key_IssuedTimeStamp = "IssuedTimeStamp";
    public const string Key_LicenseKey = "LicenseKey";
    public const string Key_CustomerName = "Namn";
    public const string Key_CustomerGuid = "CustomerGuid";
    public const string Key_CustomerId = "KundId";
    public const string Section_CCC = "CCC";
    public const string Key_Country = "LAND";
    
    private readonly IConfigurationFile _configurationFile;

    /// <summary>
    /// Within a section, a later matching key overwrites an earlier one. Key comparison is
    /// case-sensitive. Keys missing from the file leave their property null.
    /// </summary>
    public LicenseFile(IConfigurationFile configurationFile)
    {
        _configurationFile = configurationFile;
        foreach (var item in _configurationFile.GetSectionItems(Section_Customer))
        {
            if (item.Key == Key_CustomerName)
            {
                CustomerName = item.Value;
            }
            else if (item.Key == Key_LicenseKey)
            {
                LicenseKey = item.Value;
            }
            else if (item.Key == Key_IssuedTimeStamp)
            {
                IssuedTimeStamp = item.Value;
            }
            else if (item.Key == Key_CustomerGuid)
            {
                CustomerGuid = item.Value;
            }
            else if (item.Key == Key_CustomerId)
            {
                CustomerId = item.Value;
            }
        }

        // "se" stays the country unless section CCC has a "LAND" item.
        Country = "se";
        foreach (var item in _configurationFile.GetSectionItems(Section_CCC))
        {
            if (item.Key == Key_Country)
            {
                Country = item.Value;
            }
        }
    }

    public LicenseFile(Stream stream, Encoding chosenEncoding)
        : this(ConfigurationFileParser.Parse(stream, chosenEncoding))
    {
    }

    public string CustomerName { get; }
    public string LicenseKey { get; }
    public string IssuedTimeStamp { get; }
    public string CustomerGuid { get; }
    public string CustomerId { get; }
    public string Country { get; }

    /// <summary>
    /// Pads CustomerId with leading zeros to 4 characters when Country is exactly "se", otherwise
    /// to 3. A longer id starting with "0" keeps its last characters; any other longer id keeps its
    /// first. For example: "se" with "12" gives "0012", "se" with "012345" gives "2345", and "fi"
    /// with "98765" gives "987". Throws if CustomerId is null.
    /// </summary>
    public string StrippedCustomerId
    {
        get
        {
            var id = CustomerId.PadLeft(Country.Equals("se") ? 4 : 3, '0');
            var maxLength = Country.Equals("se") ? 4 : 3;
            if (id.Length > maxLength)
            {
                if (id.StartsWith("0"))
                {
                    id = id.Substring(id.Length - maxLength);
                }
                else
                {
                    id = id.Substring(0, maxLength);
                }
            }

            return id;
        }
    }

    public string Name => _configurationFile.Name;

    public string Path
    {
        set => _configurationFile.Path = value;
        get => _configurationFile.Path;
    }

    public IEnumerable<string> Lines => _configurationFile.Lines;

    public IEnumerable<string> Sections => _configurationFile.Sections;

    /// <summary>
    /// Validates the key, drops the dashes, and keeps the last 8 characters plus ".lcn", so
    /// "ABC-1234-WXYZ" gives "1234WXYZ.lcn". A valid key has at least 11 characters once the dashes
    /// are removed, so the substring always fits.
    /// </summary>
    public static string GetLicenseFileName(string licenseKey)
    {
        if (!ValidateLicenseKey(licenseKey))
        {
            throw new LicenseException("Invalid license key: " + licenseKey + ".");
        }

        licenseKey = licenseKey.Replace("-", "");
        return licenseKey.Substring(licenseKey.Length - 8) + ".lcn";
    }

    public static bool ValidateLicenseKey(string licenseKey)
    {
        // Requires three dash-separated groups of letters or digits, sized 3 to 5, 4 and 4, in any
        // case. For example, "abcd-1234-ef56" passes.
        return !string.IsNullOrWhiteSpace(licenseKey) && Regex.IsMatch(licenseKey, "^[A-Z0-9]{3,5}-[A-Z0-9]{4}-[A-Z0-9]{4}$", RegexOptions.IgnoreCase);
    }

    public void Clear()
    {
        _configurationFile.Clear();
    }

    public IEnumerable<KeyValuePair<string, string>> GetSectionItems(string sectionName)
    {
        return _configurationFile.GetSectionItems(sectionName);
    }

    public IEnumerable<string> GetSectionLines(string sectionName)
    {
        return _configurationFile.GetSectionLines(sectionName);
    }

    public bool HasSection(string section)
    {
        return _configurationFile.HasSection(section);
    }

    public string Read(string section, string key, string defaultValue = "")
    {
        return _configurationFile.Read(section, key, defaultValue);
    }

    public void Write(string section, string key, string value)
    {
        _configurationFile.Write(section, key, value);
    }

    public void WriteLine(string line)
    {
        _configurationFile.WriteLine(line);
    }
}
