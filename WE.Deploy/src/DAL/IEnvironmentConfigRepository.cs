/*
 * Contract for one environment's deploy settings: install paths, domain and meta domains, roles,
 * credentials, certificate thumbprints and variables. It also keeps per-package bookkeeping of
 * override roles and installed or diagnosed flags. Each credential getter returns user and
 * password through out parameters, so callers always get both values from one call.
 */
using System;
using System.Collections.Generic;
using WE.Deploy.Actions;
using WE.Deploy.Entities;
using DatabaseSourceAndAdminCredentials = PRIVITIA.Welfare.Common.Data.Configuration.DatabaseSourceAndAdminCredentials;

namespace WE.Deploy.DAL
{
    public interface IEnvironmentConfigRepository
    {
        Uri LicensePackageUri { get; }
        LicenseAction LicenseAction { get; }
        string InstallationPath { get; }
        string ExtraBinPath { get; }
        string IisSitesPath { get; }
        string Domain { get; }
        IEnumerable<string> MetaDomains { get; }
        string Category { get; }
        string BatchPath { get; }
        string WindowsServicePath { get; }
        string ApplicationPath { get; }
        string TempPath { get; }
        IEnumerable<string> Roles { get; }
        IEnumerable<string> MovableRoles { get; }
        bool LoadBalancerWithSslTermination { get; }

        IFileCache FileCache { get; }

        void GetDeployCredentials(out string user, out string password);

        /// <summary>
        /// InstallationConfigParser calls this only for pools whose identity is SpecificUser,
        /// passing the pool's final name. For a slot deploy that is the name from
        /// IisAppConfig.GetSlotApplicationPoolName, so credentials must exist under that name too.
        /// </summary>
        void GetApplicationPoolCredentials(string name, out string user, out string password);

        void GetWindowsServiceCredentials(string name, out string serviceUser, out string servicePassword);

        string GetVariable(string name);

        IisSiteType GetSiteType(string name);

        /// <summary>
        /// The thumbprint is looked up per site and binding information string, while
        /// GetPortCertificateThumbprint looks one up by port number alone.
        /// </summary>
        string GetSiteCertificateThumbprint(string siteName, string bindingInformation);

        string GetPortCertificateThumbprint(int port);

        bool HaveRole(string role);

        bool HaveExcludeRole(string role);

        bool HaveCountry(string country);

        bool HaveDeployFeature(DeployFeature feature);

        bool HaveVariable(string variable);

        void RegisterOverrideRoles(string packageName);

        void RegisterOverrideRoles(string packageName, IEnumerable<string> roles);

        void RemoveOverrideRoles(string packageName);

        void RemoveOverrideRoles(string packageName, IEnumerable<string> roles);

        IEnumerable<string> GetOverrideRoles(string packageName);

        void RegisterIisApplication(string packageName, string sourceFileName, bool movable);

        void SetInstalled(string packageName, bool installed);

        void SetDiagnosed(string packageName, bool diagnosed);

        bool IsInstalled(string packageName);

        bool IsDiagnosed(string packageName);

        void RemoveInstalledDiagnosedFlags(string packageName);

        /// <summary>
        /// metaDomainId is optional and is null when the caller leaves it out.
        /// </summary>
        DatabaseSourceAndAdminCredentials GetAdminCredentials(bool tssAdminCredentials, string metaDomainId = null);

        bool IsOwnerOfDatabase(string metaDomain, string databaseIdentifier);

        string GetDatabaseOwnerDomain(string metaDomain, string databaseIdentifier);
    }
}
