/*
 * Declares license lookup, by single key or by a list of keys, together with a key-to-license
 * cache that has add, get, count and clear. It also exposes a package URI, a LicenseAction and a
 * server URL.
 */
using System;
using System.Collections.Generic;
using WE.Deploy.Actions;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public interface ILicenseHandler
    {
        Uri LicensePackageUri { get; }

        LicenseAction LicenseAction { get; }

        string LicenseServerUrl { get; }

        bool HasDiskLicensePackage();

        void ClearCache();

        void AddToLicenseCache(string licenseKey, License license);

        License GetFromLicenseCache(string licenseKey);

        int GetLicenseCacheCount();

        License GetLicense(string licenseKey);

        /// <summary>
        /// Returns the licenses in a dictionary keyed by license key.
        /// </summary>
        Dictionary<string, License> GetLicenses(List<string> licenseKeys);
    }
}
