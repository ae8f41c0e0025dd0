/*
 * Adapts a LicenseAction to the installer's License type. Every lookup, fetch and cache operation
 * goes to the wrapped action, and each result is turned into a License, or each License into a
 * LicenseFile, on the way. The action is built once in the constructor with the system default
 * encoding and is exposed so callers can reach its package URI and server URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVITIA.Welfare.Common.Configuration;
using WE.Deploy.Actions;
using WE.Deploy.Entities;
using WE.Deploy.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
	public class LicenseHandler : ILicenseHandler
	{
		public LicenseAction LicenseAction { get; }

		public Uri LicensePackageUri => LicenseAction.LicensePackageUri;

		public string LicenseServerUrl => LicenseAction.LicenseServerUrl;

		public LicenseHandler(IConfigurationManager configurationManager, string packageLevel, Uri diskLicensePackageUri, string licenseServerUrl = null)
		{
			// A null licenseServerUrl selects a built-in default server address. Any non-null
			// value, even an empty one, is passed on unchanged.
			LicenseAction = licenseServerUrl == null ? new LicenseAction(configurationManager, packageLevel, diskLicensePackageUri, Encoding.Default, "https://licenses.example/WE.License.Web")
				: new LicenseAction(configurationManager, packageLevel, diskLicensePackageUri, Encoding.Default, licenseServerUrl);
		}

		public bool HasDiskLicensePackage()
		{
			return LicenseAction.HasDiskLicensePackage();
		}

		public void ClearCache()
		{
			LicenseAction.ClearCache();
		}

		public void AddToLicenseCache(string licenseKey, License license)
		{
			LicenseAction.LicenseCache.Add(licenseKey, new LicenseFile(license.ConfigurationFile));
		}

		/// <summary>
		/// Each call builds a new License around the cached LicenseFile, so callers receive
		/// separate wrapper objects.
		/// </summary>
		public License GetFromLicenseCache(string licenseKey)
		{
			return new License(LicenseAction.LicenseCache[licenseKey]);
		}

		public int GetLicenseCacheCount()
		{
			return LicenseAction.LicenseCache.Count;
		}

		/// <summary>
		/// The result is keyed by the same keys that LicenseAction.GetLicenses returns.
		/// </summary>
		public Dictionary<string,License> GetLicenses(List<string> licenseKeys)
		{
			return LicenseAction.GetLicenses(licenseKeys).ToDictionary(licenseFile => licenseFile.Key,
				licenseFile => new License(licenseFile.Value));
		}

		public License GetLicense(string licenseKey)
		{
			return new License(LicenseAction.GetLicense(licenseKey));
		}
	}
}
