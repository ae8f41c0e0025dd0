/*
 * Grants IIS accounts file-system access to web site folders under the installation target
 * directory read from the registry. On a site folder, IUSR and IIS_IUSRS get inherited read
 * access. Each subfolder with an installation.config is an application whose pool identity gets
 * read on the site folder itself and inherited read-and-execute on its own folder. The pool name
 * comes from the application config or else from the site definition XML. Failures are collected
 * in an error list rather than thrown, and CancelPermissions stops the work between folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Threading;
using System.Xml;
using PRIVITIA.Welfare.Common.Extensions;
using WE.Deploy.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public class WebSiteDirectoryPermissionHelper
    {
        private readonly InstallationDirectories _installationDirectories;
        /// <summary>
        /// Holds messages from failed ACL changes; it is cleared at the start of each
        /// SetDirectoryPermission call and returned by reference from GetErrors.
        /// </summary>
        private readonly List<string> _errors;

        public string Description => "Setting directory permissions for IIS application pools";

        public WebSiteDirectoryPermissionHelper(InstallerRegistry registry)
        {
            // TargetDir from the installer registry is the root for both the sites directory and
            // the IIS configuration directory.
            _installationDirectories = new InstallationDirectories(registry.ReadRegistryKey("TargetDir"));
            _errors = new List<string>();
            CancelPermissions = false;
        }

        /// <summary>
        /// Checked before each folder is examined and before each application is processed. Setting
        /// it leaves grants already made in place, and the result then reflects only recorded
        /// errors.
        /// </summary>
        public bool CancelPermissions { get; set; }

        public List<string> GetErrors()
        {
            return _errors;
        }

        private void ClearErrors()
        {
            _errors.Clear();
        }

        /// <summary>
        /// Returns full paths of the immediate subdirectories of the IIS sites directory, each a
        /// candidate for SetDirectoryPermission.
        /// </summary>
        public List<string> GetSiteDirectories()
        {
            return Directory.GetDirectories(_installationDirectories.IisSitesDirectory).ToList();
        }

        public bool SetDirectoryPermission(string siteDirectory)
        {
            ClearErrors();
            SetReadPermissions(siteDirectory, "IUSR");
            SetReadPermissions(siteDirectory, "IIS_IUSRS");

            foreach (var application in GetApplications(siteDirectory))
            {
                if (CancelPermissions)
                {
                    break;
                }

                // Read without inheritance lets the pool identity open the site folder itself
                // without the right flowing to sibling application folders.
                SetReadPermissionsNoInheritance(siteDirectory, application.Account);
                SetReadAndExecutePermissions(application.Path, application.Account);
            }

            // True when every grant succeeded, possibly after its one retry.
            return !_errors.Any();
        }

        // Stryker disable once all: description
        private IEnumerable<Application> GetApplications(string siteDirectory)
        {
            var applications = new List<Application>();
            var directories = Directory.GetDirectories(siteDirectory);
            foreach (var directory in directories)
            {
                if (CancelPermissions)
                {
                    break;
                }

                var configPath = Path.Combine(directory, "installation.config");
                // Folders without installation.config are not treated as applications.
                if (File.Exists(configPath))
                {
                    var configUri = new Uri(configPath);
                    var siteKey = GetValueFromConfigFile(configUri, "IisApp", "Site");
                    if (string.IsNullOrWhiteSpace(siteKey))
                    {
                        // An application whose config names no site is skipped.
                        continue;
                    }

                    var appPoolKey = GetValueFromConfigFile(configUri, "IisApp", "AppPool");
                    if (string.IsNullOrWhiteSpace(appPoolKey))
                    {
                        // When the application config names no pool, the pool is read from
                        // <site>.xml in the Sites folder of the IIS configuration directory, so
                        // site key Default reads Sites/Default.xml.
                        var siteDefinitionPath = Path.Combine(Path.Combine(_installationDirectories.IisConfigurationDirectory, "Sites"), siteKey + ".xml");
                        var siteDefinitionUri = new Uri(siteDefinitionPath);
                        appPoolKey = GetValueFromConfigFile(siteDefinitionUri, "IisSite", "AppPool");
                    }

                    // IIS pool identities are virtual accounts named "IIS AppPool\<pool name>".
                    var identity = "IIS AppPool\\" + appPoolKey;
                    applications.Add(new Application { Path = directory, Account = identity });
                }
            }

            return applications;
        }

        // Stryker disable once all: can't think of a way to test
        private static string GetValueFromConfigFile(Uri configUri, string root, string key)
        {
            // Returns null when the Exists check on the URI fails, or when the element is absent;
            // otherwise it returns the element's text.
            if (!configUri.Exists())
            {
                return null;
            }

            var document = new XmlDocument();
            // The file is read through a read-only stream with shared read access, and the stream
            // is closed before the query runs.
            using (var stream = configUri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                document.Load(stream);
            }

            // The path is absolute from the document root, so the root element name must match, as
            // in /IisApp/Site.
            var node = document.SelectSingleNode($"/{root}/{key}");
            return node?.InnerText;
        }

        // Stryker disable all

        // Stryker disable once all: Description
        private void SetReadPermissions(string path, string account)
        {
            // Read rights are inherited by all subfolders and files.
            var permission = new AccessPermission
            {
                FileSystemRights = FileSystemRights.Read,
                InheritanceFlags = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags = PropagationFlags.None,
                AccessControlType = AccessControlType.Allow
            };
            SetDirectoryPermissionsWithRetry(path, account, permission);
        }

        private void SetReadPermissionsNoInheritance(string path, string account)
        {
            // Read applies to the folder itself only, and no child inherits the rule.
            var permission = new AccessPermission
            {
                FileSystemRights = FileSystemRights.Read,
                InheritanceFlags = InheritanceFlags.None,
                PropagationFlags = PropagationFlags.None,
                AccessControlType = AccessControlType.Allow
            };
            SetDirectoryPermissionsWithRetry(path, account, permission);
        }

        private void SetReadAndExecutePermissions(string path, string account)
        {
            // ReadAndExecute is inherited through the whole application folder.
            var permission = new AccessPermission
            {
                FileSystemRights = FileSystemRights.ReadAndExecute,
                InheritanceFlags = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags = PropagationFlags.None,
                AccessControlType = AccessControlType.Allow
            };
            SetDirectoryPermissionsWithRetry(path, account, permission);
        }

        // Stryker disable once all: can't think of a way to test
        private void SetDirectoryPermissionsWithRetry(string path, string account, AccessPermission permission, bool isRetry = false)
        {
            try
            {
                // A missing folder is created before its ACL is read.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                var directory = new DirectoryInfo(path);
                var directorySecurity = directory.GetAccessControl();
                var accessRule = new FileSystemAccessRule(
                    account,
                    permission.FileSystemRights,
                    permission.InheritanceFlags,
                    permission.PropagationFlags,
                    permission.AccessControlType);
                // AddAccessRule adds to the existing access list instead of replacing it, so
                // earlier grants and rules for other accounts remain.
                directorySecurity.AddAccessRule(accessRule);
                directory.SetAccessControl(directorySecurity);
            }
            catch (Exception ex)
            {
                // Any failure is retried once after a one-second pause; a second failure goes to
                // the error list instead of being thrown, so processing continues with the next
                // grant.
                if (isRetry)
                {
                    _errors.Add("Couldn't set " + account + " permissions for " + path + " due to " + ex.Message);
                }
                else
                {
                    Thread.Sleep(1000);
                    SetDirectoryPermissionsWithRetry(path, account, permission, true);
                }
            }
        }

        /// <summary>
        /// Pairs an application folder with the pool identity that needs access to it.
        /// </summary>
        private class Application
        {
            public string Path { get; set; }
            public string Account { get; set; }
        }
    }
}
