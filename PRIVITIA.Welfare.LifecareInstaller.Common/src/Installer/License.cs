/*
 * Wraps a section/key configuration file as a license and exposes typed views of its values. It
 * can be built from an existing configuration, parsed from a stream with the system default
 * encoding, or copied item by item from an ILicenseFile. Section-presence checks decide which
 * subsystems are licensed. Most flags compare one key's text with a fixed marker. Land drives
 * Culture, PaddedKundId and StrippedKundId. The static helpers validate a license key and derive
 * its file name without needing an instance.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
	public class License
	{
		private readonly IConfigurationFile _configuration;

		public License(IConfigurationFile configuration)
		{
			_configuration = configuration;
		}

		public License(Stream stream)
		{
			_configuration = ConfigurationFileParser.Parse(stream, Encoding.Default);
		}

		/// <summary>
		/// Copies every item of every section into a new ConfigurationFile, so the license no
		/// longer depends on licenseFile afterwards.
		/// </summary>
		public License(ILicenseFile licenseFile)
		{
			_configuration = new ConfigurationFile(null);

			foreach (var section in licenseFile.Sections)
			{
				foreach (var sectionItem in licenseFile.GetSectionItems(section))
				{
					_configuration.Write(section, sectionItem.Key, sectionItem.Value);
				}
			}
		}

		public IConfigurationFile ConfigurationFile {get { return _configuration; }}

		public bool HasKir
		{
			get { return HasSection("KIR"); }
		}

		public bool HasKar
		{
			get { return HasSection("KAR"); }
		}

		public bool HasBou
		{
			get { return HasSection("BOU"); }
		}

		public bool HasFtb
		{
			get { return HasSection("FTB"); }
		}

		public bool HasVoo
		{
			get { return HasSection("VOO"); }
		}

		public bool HasIfo
		{
			get { return HasSection("IFO"); }
		}

		public bool HasEcPlanning
		{
			get { return HasSection("PLANNING"); }
		}

		/// <summary>
		/// The first group of subsystems is always reported as licensed. Each other known subsystem
		/// needs its own section. Any value not listed throws.
		/// </summary>
		public bool HasSubSystem(SubSystem system)
		{
			switch (system)
			{
				case SubSystem.Titan:
				case SubSystem.Velletec:
				case SubSystem.GEM:
				case SubSystem.PCC:
				case SubSystem.NA:
					return true;
				case SubSystem.KIR:
					return HasKir;
				case SubSystem.KAR:
					return HasKar;
				case SubSystem.FTB:
					return HasFtb;
				case SubSystem.IFO:
					return HasIfo;
				case SubSystem.VOO:
					return HasVoo;
				case SubSystem.EcPlanning:
					return HasEcPlanning;
				case SubSystem.BOU:
					return HasBou;
				default:
					throw new System.ArgumentOutOfRangeException("system", system, null);
			}
		}

		public string KundNamn
		{
			get { return GetValue("KUND", "Namn").Trim();
			}
		}

		public string KortNamn
		{
			get { return GetValue("KUND", "Kortnamn").Trim(); }
		}

		/// <summary>
		/// The short name wins only when it is non-empty and contains no '9'. For example, a short
		/// name "ABC" is returned, but "AB9" falls back to KundNamn.
		/// </summary>
		public string Namn
		{
			get
			{
				if (KortNamn.Length > 0 && !KortNamn.Contains("9"))
				{
					return KortNamn;
				}
				return KundNamn;
			}
		}

		public string KundKod
		{
			get { return GetValue("KUND", "KundKod").Trim(); }
		}

		public string KundId
		{
			get { return GetValue("KUND", "KundId").Trim(); }
		}

		/// <summary>
		/// PadLeft only lengthens the value and never shortens it. With Land "se", "7" becomes
		/// "0007". Elsewhere "7" becomes "007", and "12345" stays "12345".
		/// </summary>
		public string PaddedKundId
		{
			get
			{
				return KundId.PadLeft(Land.Equals("se") ? 4 : 3, '0');
			}
		}

		/// <summary>
		/// Cuts an over-long padded id to the width for its country. If it starts with '0' it keeps
		/// the last digits, otherwise the first. With "se", "01234" becomes "1234" and "12345"
		/// becomes "1234".
		/// </summary>
		public string StrippedKundId
		{
			get
			{
				var result = PaddedKundId;

				int maxLythLength = Land.Equals("se") ? 4 : 3;
				if (result.Length > maxLythLength)
				{
					result = result.StartsWith("0") ? result.Substring(result.Length - maxLythLength) : result.Substring(0, maxLythLength);
				}

				return result;
			}
		}

		public System.DateTime IssuedTimeStamp
		{
			get
			{
				return System.DateTime.Parse(GetValue("KUND", "IssuedTimeStamp"));
			}
		}

		/// <summary>
		/// Missing or whitespace values default to "se", and any other value is lowercased before
		/// the comparisons in Culture and the id properties.
		/// </summary>
		public string Land
		{
			get
			{
				var value = GetValue("CCC", "LAND");
				if (!string.IsNullOrWhiteSpace(value))
				{
					return value.ToLower();
				}
				return "se";
			}
		}

		/// <summary>
		/// Only the three country codes below are mapped. Any other Land value throws, so callers
		/// must expect an exception for unknown countries.
		/// </summary>
		public string Culture
		{
			get
			{
				var land = Land;
				if (land.Equals("se"))
					return "SV-se";

				if (land.Equals("fi"))
					return "FI-fi";

				if (land.Equals("no"))
					return "NB-no";

				throw new System.Exception("Unsupported country");
			}
		}

		public string CustomerName
		{
			get
			{
				return StringUtil.RemoveDiacriticsAndSpecialCharacters(Namn);
			}
		}

		public bool DatabasePrefixSupport
		{
			get
			{
				return GetValue("CCC", "DBPREFIX") == "1";
			}
		}

		public bool HslDic
		{
			get
			{
				return GetValue("VOO", "HSLDIC") == "JA";
			}
		}

		public bool Kid
		{
			get
			{
				return GetValue("KIR", "KID") == "JA";
			}
		}

		public bool InMovit
		{
			get
			{
				return GetValue("VOO", "InMovit") == "J";
			}
		}

		public bool Dataurval
		{
			get
			{
				return GetValue("VOO", "DATAURVAL") == "JA";
			}
		}

		/// <summary>
		/// True whenever the "version" key has any non-empty text, whatever its content.
		/// </summary>
		public bool IfoDic
		{
			get
			{
				return GetValue("IFO", "version").Length > 0;
			}
		}

		public bool BouDic
		{
			get
			{
				return GetValue("BOU", "version").Length > 0;
			}
		}

		public bool SkolaGr
		{
			get
			{
				return GetValue("BOU", "SKOLAGR") == "JA";
			}
		}

		public bool Sekretessmarkerade
		{
			get
			{
				return GetValue("IFO", "SEKRETESS") == "J";
			}
		}

		public bool SkolaGy
		{
			get
			{
				return GetValue("BOU", "SKOLAGY") == "JA";
			}
		}

		public bool Barnoms
		{
			get
			{
				return GetValue("BOU", "BARNOMS") == "JA";
			}
		}

		public bool Praktik
		{
			get
			{
				return GetValue("BOU", "praktik") == "JA";
			}
		}

		public bool KulturSkola
		{
			get
			{
				return GetValue("BOU", "KULTURSKOLA") == "JA";
			}
		}

		public bool Intagning
		{
			get
			{
				return GetValue("BOU", "INTAGNING") == "JA";
			}
		}

		public bool HasSection(string section)
		{
			return _configuration.HasSection(section);
		}

		/// <summary>
		/// Looks in every section whose name contains "_FEATURES". A feature matches when one of
		/// that section's lines, once trimmed, equals featureId, ignoring case.
		/// </summary>
		public bool HasFeature(string featureId)
		{
			return _configuration.Sections.Where(section => section.Contains("_FEATURES"))
				.Select(section => _configuration.GetSectionLines(section))
				.Any(lines => lines.Any(line => line.Trim().Equals(featureId, System.StringComparison.InvariantCultureIgnoreCase)));
		}

		/// <summary>
		/// Passes an empty string as the default for a missing key.
		/// </summary>
		public string GetValue(string section, string key)
		{
			return _configuration.Read(section, key, "");
		}

		/// <summary>
		/// Only zero-length lines are dropped, so lines holding just whitespace are kept. For the
		/// CCC_META section, lines naming the excluded meta script are also removed.
		/// </summary>
		public string[] GetTask(string key)
		{
			if (key.Equals("CCC_META", System.StringComparison.InvariantCultureIgnoreCase))
			{
				string excludeScript = "lifecare_deviation.meta";
				return _configuration.GetSectionLines(key).Where(line => line.Length > 0 && !line.Trim().StartsWith(excludeScript, System.StringComparison.CurrentCultureIgnoreCase)).ToArray();
			}
			return _configuration.GetSectionLines(key).Where(line => line.Length > 0).ToArray();
		}

		/// <summary>
		/// An invalid key throws, and the message includes the domain when one is given. A valid
		/// key loses its dashes and keeps its last eight characters. "ABC-DEFG-HIJK" becomes
		/// "ABCDEFGHIJK" and then "DEFGHIJK.lcn". The pattern ensures at least eleven characters
		/// remain after the dashes are removed.
		/// </summary>
		public static string GetLicenseFileName(string licenseKey, string domain = "")
		{

			if (!ValidateLicenseKey(licenseKey))
			{
				if(string.IsNullOrEmpty(domain))
					throw new System.Exception("Invalid license");

				throw new System.Exception("Invalid license for domain " + domain + ".");
			}

			if (licenseKey.EndsWith(".lcn", System.StringComparison.InvariantCultureIgnoreCase))
			{
				return licenseKey;
			}

			licenseKey = licenseKey.Replace("-", "");
			return licenseKey.Substring(licenseKey.Length - 8) + ".lcn";
		}

		/// <summary>
		/// Accepts three groups of letters or digits, ignoring case. The first group has 3 to 5
		/// characters and the other two have exactly 4.
		/// </summary>
		public static bool ValidateLicenseKey(string licenseKey)
		{
			return !string.IsNullOrWhiteSpace(licenseKey) && Regex.IsMatch(licenseKey, "^[A-Z0-9]{3,5}-[A-Z0-9]{4}-[A-Z0-9]{4}$", RegexOptions.IgnoreCase);
		}
	}
}
