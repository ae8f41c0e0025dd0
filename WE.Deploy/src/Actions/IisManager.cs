/*
 * WE.Deploy's IIS administration over Microsoft.Web.Administration: writes application pools,
 * sites and applications as the installation.config and site definitions describe them, and
 * starts, stops, recycles and removes them. The Write methods return true when they changed IIS.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Web.Administration;
using PRIVITIA.Welfare.Common.Diagnostics;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    public interface IIisManager
    {
        bool WriteIisAppPoolConfig(string appPoolName, IisAppPoolConfig appPoolConfig, bool setDirectoryPermissions, string installationPath);
        bool WriteIisSiteConfig(string siteName, IisSiteConfig siteConfig);
        bool WriteIisAppConfig(IisAppConfig appConfig, bool loadBalancerWithSslTermination);
        void StartWebSiteIfNeeded(string siteName);
        bool IsInstalled(IisAppConfig appConfig);
        bool RemoveIisApp(IisAppConfig appConfig);
        string GetPhysicalPath(string siteName, string applicationName);
        void StartAppPoolIfExists(string appPoolName);
        void StopAppPool(string appPoolName);
        void WaitForRequests(string appPoolName);
        IEnumerable<string> RecycleApplicationPools(string namePattern);
        IEnumerable<string> RestartApplicationPools(string namePattern);
        string GetThumbprint(string siteName);
        string GetThumbprintForServices();
    }

    /// <summary>
    /// Every public method opens its own ServerManager and disposes it before returning, so no IIS
    /// state is kept between calls. Each call commits its changes, or drops them, before it
    /// returns.
    /// </summary>
    public class IisManager : IIisManager
    {
        /// <summary>
        /// WaitForRequests polls every 500 ms up to this limit, which is roughly 60 checks. It then
        /// logs a warning and returns instead of throwing.
        /// </summary>
        private static readonly TimeSpan WaitForRequestsTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// May be null. Every log call goes through ?., so the manager works without logging.
        /// </summary>
        private readonly ISysLogBase _log;

        public IisManager(ISysLogBase log)
        {
            _log = log;
        }

        /// <summary>
        /// A null or empty pool name, or a null config, returns false and touches nothing.
        /// Directory permissions are applied after the commit and do not affect the returned value.
        /// </summary>
        public bool WriteIisAppPoolConfig(string appPoolName, IisAppPoolConfig appPoolConfig, bool setDirectoryPermissions, string installationPath)
        {
            if (string.IsNullOrEmpty(appPoolName) || appPoolConfig == null)
            {
                return false;
            }

            using (var serverManager = new ServerManager())
            {
                var pool = serverManager.ApplicationPools[appPoolName];
                // A missing pool is created, and creation alone counts as a change, so a new pool
                // is always committed even if every setting already matched.
                var isNew = pool == null;
                if (isNew)
                {
                    _log?.ReportInformation("Creating application pool " + appPoolName);
                    pool = serverManager.ApplicationPools.Add(appPoolName);
                }

                var changed = isNew;
                changed |= Set(pool.ManagedRuntimeVersion, appPoolConfig.RuntimeVersion ?? string.Empty, v => pool.ManagedRuntimeVersion = v);
                // The value is cast through int, so IisAppPoolConfig's pipeline values must use
                // the same numbers as IIS's ManagedPipelineMode.
                changed |= Set(pool.ManagedPipelineMode, (ManagedPipelineMode)(int)appPoolConfig.PipelineType, v => pool.ManagedPipelineMode = v);
                // A WriteOnce setting is applied only when the pool is created. On an existing
                // pool it is left as found, so changes made by hand in IIS survive redeploys.
                if (isNew || !appPoolConfig.Enable32Bit.WriteOnce)
                {
                    changed |= Set(pool.Enable32BitAppOnWin64, appPoolConfig.Enable32Bit.Value, v => pool.Enable32BitAppOnWin64 = v);
                }
                if (isNew || !appPoolConfig.IdentityType.WriteOnce)
                {
                    changed |= Set(pool.ProcessModel.IdentityType, ToProcessModelIdentity(appPoolConfig.IdentityType.Value), v => pool.ProcessModel.IdentityType = v);
                    // User name and password are written only for SpecificUser. Switching to
                    // another identity leaves any earlier credentials on the pool.
                    if (appPoolConfig.IdentityType.Value == IisAppPoolIdentityType.SpecificUser)
                    {
                        changed |= Set(pool.ProcessModel.UserName, appPoolConfig.User, v => pool.ProcessModel.UserName = v);
                        changed |= Set(pool.ProcessModel.Password, appPoolConfig.Password, v => pool.ProcessModel.Password = v);
                    }
                }
                // A value that TimeSpan.TryParse rejects, including null, leaves the current idle
                // timeout unchanged. For example, "00:20:00" sets 20 minutes.
                if (TimeSpan.TryParse(appPoolConfig.IdleTimeout, out var idleTimeout))
                {
                    changed |= Set(pool.ProcessModel.IdleTimeout, idleTimeout, v => pool.ProcessModel.IdleTimeout = v);
                }
                changed |= Set(pool.ProcessModel.LoadUserProfile, appPoolConfig.LoadUserProfile, v => pool.ProcessModel.LoadUserProfile = v);
                // The whole schedule is compared and replaced, so the pool ends with exactly one
                // restart time. For example, "03:00:00" on a pool scheduled for 03:00 and 15:00
                // leaves 03:00 alone. Set is not used here because the schedule is a collection.
                if (TimeSpan.TryParse(appPoolConfig.RecycleTime, out var recycleTime)
                    && !pool.Recycling.PeriodicRestart.ScheduleTimes.SequenceEqual(new[] { recycleTime }))
                {
                    pool.Recycling.PeriodicRestart.SetSchedule(new[] { recycleTime });
                    changed = true;
                }

                // CommitChanges runs only when some setting differed, so an unchanged pool is not
                // rewritten.
                if (changed)
                {
                    serverManager.CommitChanges();
                }

                // This runs whether or not anything was committed, so permissions are reapplied on
                // every call that asks for them.
                if (setDirectoryPermissions)
                {
                    SetDirectoryPermissions(appPoolName, appPoolConfig, installationPath);
                }

                return changed;
            }
        }

        /// <summary>
        /// Creates the site if it is missing, points its root application at the configured pool,
        /// removes the listed stale bindings, then adds or updates the wanted ones. It commits once
        /// at the end if anything changed. A null or empty name, or a null config, returns false.
        /// </summary>
        public bool WriteIisSiteConfig(string siteName, IisSiteConfig siteConfig)
        {
            if (string.IsNullOrEmpty(siteName) || siteConfig == null)
            {
                return false;
            }

            using (var serverManager = new ServerManager())
            {
                var site = serverManager.Sites[siteName];
                var changed = false;
                if (site == null)
                {
                    _log?.ReportInformation("Creating site " + siteName);
                    // The site is added with this folder as its root, so the folder is created
                    // first. CreateDirectory does nothing if the folder already exists.
                    Directory.CreateDirectory(siteConfig.Path);
                    site = serverManager.Sites.Add(siteName, siteConfig.Path, 80);
                    // Sites.Add needs a port and so creates an http binding on 80. Clearing it
                    // right away leaves only the bindings siteConfig lists.
                    site.Bindings.Clear();
                    changed = true;
                }

                var root = site.Applications["/"];
                changed |= Set(root.ApplicationPoolName, siteConfig.AppPool, v => root.ApplicationPoolName = v);

                // Removals run before additions, so a binding listed both as removed and as wanted
                // ends up present.
                foreach (var removed in siteConfig.RemovedBindings)
                {
                    var binding = site.Bindings.FirstOrDefault(b => b.Protocol == removed.Type && b.BindingInformation == removed.BindingInformation);
                    if (binding != null)
                    {
                        site.Bindings.Remove(binding);
                        changed = true;
                    }
                }

                foreach (var wanted in siteConfig.Bindings)
                {
                    // A binding matches only when the protocol and the binding information
                    // ("IP:port:host", e.g. "*:443:") are both exactly equal. A binding whose host
                    // header changed is therefore added next to the old one, unless the old one is
                    // listed in RemovedBindings.
                    var binding = site.Bindings.FirstOrDefault(b => b.Protocol == wanted.Type && b.BindingInformation == wanted.BindingInformation);
                    if (binding == null)
                    {
                        // With a certificate hash, the overload taking hash and store name is
                        // used, with the machine's "My" store, and wanted.Type is not passed.
                        // Without a hash, the binding is added with the wanted protocol.
                        binding = wanted.CertificateHash != null
                            ? site.Bindings.Add(wanted.BindingInformation, wanted.CertificateHash, "My")
                            : site.Bindings.Add(wanted.BindingInformation, wanted.Type);
                        changed = true;
                    }
                    else if (wanted.CertificateHash != null && !wanted.CertificateHash.SequenceEqual(binding.CertificateHash ?? new byte[0]))
                    {
                        binding.CertificateHash = wanted.CertificateHash;
                        binding.CertificateStoreName = "My";
                        changed = true;
                    }
                }

                if (changed)
                {
                    serverManager.CommitChanges();
                }

                return changed;
            }
        }

        /// <summary>
        /// Throws DeployConfigException when the site does not exist, since the application is
        /// added under that site. Otherwise it creates or updates the application and its
        /// per-location sections, committing once if anything changed.
        /// </summary>
        public bool WriteIisAppConfig(IisAppConfig appConfig, bool loadBalancerWithSslTermination)
        {
            using (var serverManager = new ServerManager())
            {
                var site = serverManager.Sites[appConfig.Site];
                if (site == null)
                {
                    throw new DeployConfigException("IIS site " + appConfig.Site + " does not exist");
                }

                // Normalizes the path: null becomes "/", and "api/v1/" or "/api/v1" both become
                // "/api/v1". IsInstalled and RemoveIisApp normalize the same way, so all three
                // find the same application.
                var path = "/" + (appConfig.Path ?? string.Empty).Trim('/');
                var application = site.Applications[path];
                var changed = false;
                if (application == null)
                {
                    _log?.ReportInformation("Creating IIS application " + appConfig.Site + path);
                    application = site.Applications.Add(path, appConfig.PhysicalPath);
                    changed = true;
                }

                var directory = application.VirtualDirectories["/"];
                // Also runs for a new application. Set then finds the path already equal and
                // reports no change.
                changed |= Set(directory.PhysicalPath, appConfig.PhysicalPath, v => directory.PhysicalPath = v);
                changed |= Set(application.ApplicationPoolName, appConfig.AppPool, v => application.ApplicationPoolName = v);
                // An empty protocol list leaves EnabledProtocols as it is rather than clearing it.
                // For example, ["http","net.tcp"] is written as "http,net.tcp".
                if (appConfig.EnabledProtocols.Any())
                {
                    changed |= Set(application.EnabledProtocols, string.Join(",", appConfig.EnabledProtocols), v => application.EnabledProtocols = v);
                }

                var configuration = serverManager.GetApplicationHostConfiguration();
                // Every section below is read and written for the location "site/path", e.g.
                // "Default Web Site/api". The settings therefore apply to this application only
                // and live in applicationHost.config.
                var location = appConfig.Site + path;
                foreach (var method in appConfig.AuthenticationMethods)
                {
                    // The section name comes from lowercasing the enum name, so a value named
                    // Windows maps to windowsAuthentication. Only the listed methods are touched;
                    // the others keep their current setting.
                    var section = configuration.GetSection($"system.webServer/security/authentication/{method.Type.ToString().ToLowerInvariant()}Authentication", location);
                    changed |= Set((string)section["enabled"], method.Enabled ? "true" : "false", v => section["enabled"] = v);
                }

                // RequireSsl combined with a required client certificate gives
                // "Ssl,SslNegotiateCert,SslRequireCert". With loadBalancerWithSslTermination true,
                // "Ssl" is left out. With no flags at all, "None" is written, so flags set by hand
                // are always overwritten.
                var sslFlags = new List<string>();
                if (appConfig.RequireSsl && !loadBalancerWithSslTermination)
                {
                    sslFlags.Add("Ssl");
                }
                if (appConfig.ClientCertificate == IisClientCertificateMethod.Allow)
                {
                    sslFlags.Add("SslNegotiateCert");
                }
                if (appConfig.ClientCertificate == IisClientCertificateMethod.Require)
                {
                    sslFlags.Add("SslNegotiateCert");
                    sslFlags.Add("SslRequireCert");
                }
                var access = configuration.GetSection("system.webServer/security/access", location);
                changed |= Set((string)access["sslFlags"], sslFlags.Any() ? string.Join(",", sslFlags) : "None", v => access["sslFlags"] = v);

                var directoryBrowse = configuration.GetSection("system.webServer/directoryBrowse", location);
                // Always written, so directory browsing is switched off unless the config allows
                // it.
                changed |= Set((string)directoryBrowse["enabled"], appConfig.AllowDirectoryBrowse ? "true" : "false", v => directoryBrowse["enabled"] = v);

                // A size of zero or less leaves the current uploadReadAheadSize in place.
                if (appConfig.UploadReadAheadSize > 0)
                {
                    var serverRuntime = configuration.GetSection("system.webServer/serverRuntime", location);
                    changed |= Set((string)serverRuntime["uploadReadAheadSize"], appConfig.UploadReadAheadSize.ToString(), v => serverRuntime["uploadReadAheadSize"] = v);
                }

                if (appConfig.HttpResponseHeaders != null && appConfig.HttpResponseHeaders.Any())
                {
                    var headers = configuration.GetSection("system.webServer/httpProtocol", location).GetCollection("customHeaders");
                    foreach (var header in appConfig.HttpResponseHeaders)
                    {
                        // Headers are matched by exact, case-sensitive name. A listed header is
                        // added or has its value updated, and headers not listed are never
                        // removed.
                        var existing = headers.FirstOrDefault(h => (string)h["name"] == header.Name);
                        if (existing == null)
                        {
                            // The new element is named here, and its value is written by the Set
                            // that follows.
                            existing = headers.Add(headers.CreateElement());
                            existing["name"] = header.Name;
                            changed = true;
                        }
                        changed |= Set((string)existing["value"], header.Value, v => existing["value"] = v);
                    }
                }

                if (changed)
                {
                    serverManager.CommitChanges();
                }

                return changed;
            }
        }

        /// <summary>
        /// Starts the site only when IIS reports it as Stopped or Unknown. A missing site, or one
        /// that is started, starting or stopping, is left alone.
        /// </summary>
        public void StartWebSiteIfNeeded(string siteName)
        {
            using (var serverManager = new ServerManager())
            {
                var site = serverManager.Sites[siteName];
                if (site != null && (site.State == ObjectState.Stopped || site.State == ObjectState.Unknown))
                {
                    _log?.ReportInformation("Starting site " + siteName);
                    site.Start();
                    serverManager.CommitChanges();
                }
            }
        }

        /// <summary>
        /// An application counts as installed only if its site, the application at the normalized
        /// path and the pool it names all exist. The pool's state is not checked.
        /// </summary>
        public bool IsInstalled(IisAppConfig appConfig)
        {
            using (var serverManager = new ServerManager())
            {
                var site = serverManager.Sites[appConfig.Site];
                var application = site?.Applications["/" + (appConfig.Path ?? string.Empty).Trim('/')];
                return application != null && serverManager.ApplicationPools[application.ApplicationPoolName ?? string.Empty] != null;
            }
        }

        /// <returns>true when the application stood in IIS and was removed</returns>
        public bool RemoveIisApp(IisAppConfig appConfig)
        {
            using (var serverManager = new ServerManager())
            {
                var site = serverManager.Sites[appConfig.Site];
                var path = "/" + (appConfig.Path ?? string.Empty).Trim('/');
                var application = site?.Applications[path];
                if (application == null)
                {
                    _log?.ReportDebug("IIS application " + appConfig.Site + path + " does not exist");
                    return false;
                }

                // The pool name is read before the application is removed from the site.
                var poolName = application.ApplicationPoolName;
                site.Applications.Remove(application);

                // The pool goes too once no application of any site runs in it.
                var pool = serverManager.ApplicationPools[poolName ?? string.Empty];
                // Pool names are compared case-insensitively. The removed application is already
                // gone from the collection, so it does not count. For example, a pool shared by
                // two applications survives the first removal and goes with the second.
                if (pool != null && !serverManager.Sites.SelectMany(s => s.Applications).Any(a => poolName.Equals(a.ApplicationPoolName, StringComparison.OrdinalIgnoreCase)))
                {
                    serverManager.ApplicationPools.Remove(pool);
                }

                // Removing the application and removing its pool are committed together in this
                // single commit.
                serverManager.CommitChanges();
                _log?.ReportInformation("Removed IIS application " + appConfig.Site + path);
                return true;
            }
        }

        /// <summary>
        /// Returns null when the site, the application or its root virtual directory is missing.
        /// The name is normalized like the paths in WriteIisAppConfig, so null gives the site root.
        /// </summary>
        public string GetPhysicalPath(string siteName, string applicationName)
        {
            using (var serverManager = new ServerManager())
            {
                return serverManager.Sites[siteName]?.Applications["/" + (applicationName ?? string.Empty).Trim('/')]?.VirtualDirectories["/"]?.PhysicalPath;
            }
        }

        public void StartAppPoolIfExists(string appPoolName)
        {
            // Missing pools and pools already started are skipped, so this can be called before
            // the pool exists.
            ChangeAppPool(appPoolName, pool => pool.State != ObjectState.Started, pool => pool.Start());
        }

        public void StopAppPool(string appPoolName)
        {
            // Missing pools and pools already stopped are skipped.
            ChangeAppPool(appPoolName, pool => pool.State != ObjectState.Stopped, pool => pool.Stop());
        }

        /// <summary>
        /// A pool counts as done once it has no worker processes or no longer exists; requests
        /// themselves are not counted. Each check opens and disposes its own ServerManager before
        /// sleeping. When time runs out, a warning is logged and the caller carries on.
        /// </summary>
        public void WaitForRequests(string appPoolName)
        {
            var deadline = DateTime.UtcNow + WaitForRequestsTimeout;
            while (DateTime.UtcNow < deadline)
            {
                using (var serverManager = new ServerManager())
                {
                    var pool = serverManager.ApplicationPools[appPoolName];
                    if (pool == null || !pool.WorkerProcesses.Any())
                    {
                        return;
                    }
                }
                Thread.Sleep(500);
            }
            _log?.ReportWarning("Requests in application pool " + appPoolName + " did not finish within " + WaitForRequestsTimeout);
        }

        /// <summary>
        /// namePattern is an unanchored regular expression, so "App" also matches "MyAppPool", and
        /// ^App$ is needed for an exact name. Returns the names of the matched pools.
        /// </summary>
        public IEnumerable<string> RecycleApplicationPools(string namePattern)
        {
            return ChangeAppPools(namePattern, pool => pool.Recycle());
        }

        public IEnumerable<string> RestartApplicationPools(string namePattern)
        {
            // Each matching pool is stopped and then started in turn, and a single commit follows
            // for all of them.
            return ChangeAppPools(namePattern, pool =>
            {
                pool.Stop();
                pool.Start();
            });
        }

        /// <summary>
        /// Takes the first https binding that has a certificate and formats its hash as uppercase
        /// hex, two digits per byte: bytes 0x0A, 0xFF give "0AFF". Returns null when the site or
        /// such a binding is missing.
        /// </summary>
        public string GetThumbprint(string siteName)
        {
            using (var serverManager = new ServerManager())
            {
                var hash = serverManager.Sites[siteName]?.Bindings.FirstOrDefault(b => b.Protocol == "https" && b.CertificateHash != null)?.CertificateHash;
                return hash == null ? null : string.Concat(hash.Select(b => b.ToString("X2")));
            }
        }

        /// <returns>the certificate of the first https binding on a services' site (any site but Default Web Site), or null</returns>
        public string GetThumbprintForServices()
        {
            using (var serverManager = new ServerManager())
            {
                var hash = serverManager.Sites
                    .Where(s => !s.Name.Equals("Default Web Site", StringComparison.InvariantCultureIgnoreCase))
                    .SelectMany(s => s.Bindings)
                    .FirstOrDefault(b => b.Protocol == "https" && b.CertificateHash != null)?.CertificateHash;
                // Same hex format as GetThumbprint. Sites are scanned in IIS's order, so when
                // several sites have https bindings, the first one listed wins.
                return hash == null ? null : string.Concat(hash.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// Shared by start and stop. It does nothing for a null or missing pool, and it calls
        /// change and commits only when needed reports that the pool is not yet in the target
        /// state.
        /// </summary>
        private void ChangeAppPool(string appPoolName, Func<ApplicationPool, bool> needed, Action<ApplicationPool> change)
        {
            using (var serverManager = new ServerManager())
            {
                var pool = serverManager.ApplicationPools[appPoolName ?? string.Empty];
                if (pool != null && needed(pool))
                {
                    change(pool);
                    serverManager.CommitChanges();
                }
            }
        }

        private List<string> ChangeAppPools(string namePattern, Action<ApplicationPool> change)
        {
            using (var serverManager = new ServerManager())
            {
                // The match list is copied first, so every matched pool is changed before the
                // single commit and its name is returned.
                var pools = serverManager.ApplicationPools.Where(pool => Regex.IsMatch(pool.Name, namePattern)).ToList();
                pools.ForEach(change);
                serverManager.CommitChanges();
                return pools.Select(pool => pool.Name).ToList();
            }
        }

        /// <summary>
        /// Grants each configured right to the pool's virtual account "IIS AppPool\&lt;pool
        /// name&gt;", under DirectoryBase if set and otherwise under installationPath. A failure is
        /// logged for that directory and does not stop the rest or fail the call.
        /// </summary>
        private void SetDirectoryPermissions(string appPoolName, IisAppPoolConfig appPoolConfig, string installationPath)
        {
            var identity = new NTAccount("IIS AppPool\\" + appPoolName);
            foreach (var permission in appPoolConfig.DirectoryPermissions)
            {
                // A base of "C:\App" with "logs" gives "C:\App\logs". If permission.Path is
                // rooted, Path.Combine returns it as is and ignores the base.
                var path = Path.Combine(appPoolConfig.DirectoryBase ?? installationPath ?? string.Empty, permission.Path);
                try
                {
                    // The directory is created first so that rights can be set on folders the
                    // package did not contain.
                    Directory.CreateDirectory(path);
                    var directory = new DirectoryInfo(path);
                    var security = directory.GetAccessControl();
                    // AddAccessRule adds to the existing rules rather than replacing them.
                    security.AddAccessRule(new FileSystemAccessRule(identity, permission.FileSystemRights, permission.InheritanceFlags, permission.PropagationFlags, permission.AccessControlType));
                    directory.SetAccessControl(security);
                }
                catch (Exception ex)
                {
                    _log?.ReportWarning("Failed to set permissions on " + path + " for " + identity + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// NetworkService and SpecificUser map directly. Every other value, including any unmapped
        /// one, becomes ApplicationPoolIdentity.
        /// </summary>
        private static ProcessModelIdentityType ToProcessModelIdentity(IisAppPoolIdentityType identityType)
        {
            switch (identityType)
            {
                case IisAppPoolIdentityType.NetworkService:
                    return ProcessModelIdentityType.NetworkService;
                case IisAppPoolIdentityType.SpecificUser:
                    return ProcessModelIdentityType.SpecificUser;
                default:
                    return ProcessModelIdentityType.ApplicationPoolIdentity;
            }
        }

        /// <summary>
        /// Calls set only when wanted differs from current under default equality, and reports
        /// whether it wrote. The Write methods OR these results into their changed flag to decide
        /// whether to commit. Strings compare case-sensitively, so "v4.0" against "V4.0" counts as
        /// a change.
        /// </summary>
        private static bool Set<T>(T current, T wanted, Action<T> set)
        {
            if (EqualityComparer<T>.Default.Equals(current, wanted))
            {
                return false;
            }

            set(wanted);
            return true;
        }
    }
}
