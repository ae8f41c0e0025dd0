/*
 * Extension helpers over IInstallationParameters that read, write and copy installer settings
 * stored as string key/value pairs at global, host, role, domain, domain-subsystem and customer
 * scope. Most getters layer fallbacks: a narrower scope is asked with a null default so that null
 * means "not set", then the next wider scope is tried, ending with the global value and the
 * caller's default. Many host-dependent answers start from GetThisServer and then GetServerRole,
 * which throws when no ServerRole is configured, so installation type, role checks and role-based
 * lookups need that entry. Password helpers pass values through EnsureEncrypted on write and
 * EnsureDecrypted on read. CopyTo replays each scope of one parameter set into another through the
 * Add methods.
 */
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    /// <summary>
    /// Stateless extension class: every method works only on the IInstallationParameters it is
    /// given, plus the machine host name for this-server lookups.
    /// </summary>
    public static class InstallationParametersUtil
    {
        /// <summary>
        /// Parameter format version as a constant; the stored number itself lives under the global
        /// "Version" key handled by GetVersion and AddVersion.
        /// </summary>
        public const int Version = 1;

        /// <summary>
        /// Copies scope by scope through the target's Add methods, in this order: single-domain
        /// setting, globals, host values, public addresses, domains with their subsystems,
        /// customers, roles, RabbitMq. Nothing in the target is cleared first, so the copy is
        /// layered on whatever it already holds.
        /// </summary>
        public static void CopyTo(this IInstallationParameters installationParametersFrom, IInstallationParameters installationParametersTo)
        {
            // global values

            installationParametersTo.SetSingleDomain(installationParametersFrom.GetSingleDomain());

            // Values go through AddValue, not AddPassword, so each string is copied exactly as
            // stored and an encrypted password stays encrypted.
            foreach (var value in installationParametersFrom.GetValues())
            {
                installationParametersTo.AddValue(value.Key, value.Value);
            }

            // host values

            foreach (var hostname in installationParametersFrom.HostNames)
            {
                // Host values are copied per host name listed by the source; a host with no values
                // adds nothing.
                foreach (var hostValue in installationParametersFrom.GetHostValues(hostname))
                {
                    installationParametersTo.AddHostValue(hostname, hostValue.Key, hostValue.Value);
                }
            }


            // subsystems

            foreach (var subSystem in System.Enum.GetValues(typeof(SubSystem)))
            {
                // Enum.GetValues yields boxed objects, so each value is cast back to SubSystem;
                // public addresses are copied only for subsystems the source reports as enabled.
                var sub = (SubSystem)subSystem;
                if (installationParametersFrom.IsEnabled(sub))
                {
                    foreach (var publicAddress in installationParametersFrom.GetPublicAddresses(sub))
                    {
                        installationParametersTo.AddPublicAddress(sub, publicAddress.Key, publicAddress.Value);
                    }
                }
            }


            // domains
            var domains = new List<string>()
                              {
                                  ConfigurationManager.SystemDomain.DomainId,
                              };
            // The system domain id is processed first, ahead of the source's named domains; if
            // DomainNames also lists it, it is processed a second time.
            domains.AddRange(installationParametersFrom.DomainNames);

            foreach (var domain in domains)
            {
                // The domain is registered with its MetaDomain value (empty string when unset) and
                // a null third argument before any of its values are added.
                installationParametersTo.AddDomainName(domain, installationParametersFrom.GetDomainValue(domain, "MetaDomain", ""), null);
                foreach (var valuePair in installationParametersFrom.GetDomainValues(domain))
                {
                    installationParametersTo.AddDomainValue(domain, valuePair.Key, valuePair.Value);
                }

                // subSystems domain

                foreach (var domainSubSystem in installationParametersFrom.GetSubSystems(domain))
                {
                    // Each subsystem the source reports for the domain is added as enabled (true)
                    // before its domain-subsystem values are copied.
                    installationParametersTo.AddSubSystem(domain, domainSubSystem, true);
                    foreach (var valuePair in installationParametersFrom.GetDomainValues(domain, domainSubSystem))
                    {
                        installationParametersTo.AddDomainValue(domain, domainSubSystem, valuePair.Key, valuePair.Value);
                    }
                }
            }

            //customer
            foreach (var customer in installationParametersFrom.CustomerNames)
            {
                // Customer values are copied per customer name as stored, including any encrypted
                // passwords.
                foreach (var valuePair in installationParametersFrom.GetCustomerValues(customer))
                {
                    installationParametersTo.AddCustomerValue(customer, valuePair.Key, valuePair.Value);
                }
            }

            //roles
            foreach (var serverRole in ServerRoleUtils.GetValues())
            {
                // Roles come from ServerRoleUtils.GetValues rather than from the source, so only
                // values under those roles are copied.
                foreach (var valuePair in installationParametersFrom.GetRoleValues(serverRole))
                {
                    installationParametersTo.AddRoleValue(serverRole, valuePair.Key, valuePair.Value);
                }
            }

            // RabbitMq

            installationParametersTo.AddRabbitMqConfiguration(installationParametersFrom.GetRabbitMqConfiguration());
        }

        /// <summary>
        /// A missing "Version" key reads as "0", so unversioned parameters report version 0; any
        /// text int.TryParse rejects, such as "1.0", throws instead of defaulting.
        /// </summary>
        public static int GetVersion(this IInstallationParameters installationParameters)
        {
            var version = installationParameters.GetValue("Version", "0");
            int intVersion;
            if (!int.TryParse(version, out intVersion))
            {
                throw new System.Exception("Invalid version " + version + ".");
            }
            return intVersion;
        }

        public static void AddVersion(this IInstallationParameters installationParameters, int version)
        {
            // Written as a plain decimal string so GetVersion can parse it back.
            installationParameters.AddValue("Version", version.ToString());
        }

        public static bool IsEnabled(this IInstallationParameters installationParameters, SubSystem subSystem)
        {
            // Enablement is judged for the host name from GetThisServer, not the raw machine name.
            return installationParameters.IsEnabled(subSystem, installationParameters.GetThisServer());
        }

        public static bool IsEnabled(this IInstallationParameters installationParameters, PRIVITIA.Welfare.LifecareInstaller.CountryAndSfk.Integrations.LmgIntegrations integration)
        {
            bool enabled;
            // Reads the global key "Integrations." followed by the enum name; only a value
            // bool.TryParse reads as true enables it, so a missing, empty or unparsable value
            // means disabled.
            return bool.TryParse(installationParameters.GetValue("Integrations." + integration, "false"), out enabled) && enabled;
        }

        public static bool IsAnyEnabled(this IInstallationParameters installationParameters, params SubSystem[] subSystem)
        {
            // Empty argument list gives false; otherwise stops at the first subsystem enabled on
            // this server.
            return subSystem.Any(installationParameters.IsEnabled);
        }

        public static bool IsAnyEnabledDomain(this IInstallationParameters installationParameters, string domainId, params SubSystem[] subSystem)
        {
            // Same as IsAnyEnabled but checked per domain through IsEnabledDomain.
            return subSystem.Any(s => installationParameters.IsEnabledDomain(domainId, s));
        }

        public static InstallationType GetInstallationType(this IInstallationParameters installationParameters)
        {
            string hostname = installationParameters.GetThisServer();
            return GetInstallationType(installationParameters, hostname);
        }

        /// <summary>
        /// A null hostname falls back to this server. The host "InstallationType" value wins, the
        /// global one is used when the host value is empty, and when the parsed result is NotSet
        /// flags are derived from roles: core or application role adds DefaultInstallation, web,
        /// intranet or compute adds UpdateWebApplications, and a host with both kinds gets both.
        /// Every path calls HasRoles, so a host without a ServerRole makes this throw.
        /// </summary>
        public static InstallationType GetInstallationType(this IInstallationParameters installationParameters, string hostname)
        {
            hostname = hostname ?? installationParameters.GetThisServer();
            string installationTypeString = installationParameters.GetHostValue(hostname, "InstallationType", "");
            installationTypeString = string.IsNullOrEmpty(installationTypeString) ? installationParameters.GetValue("InstallationType", "") : installationTypeString;
            var installationType = InstallationTypeUtil.FromString(installationTypeString);
            if (installationType == InstallationType.NotSet)
            {
                if (installationParameters.HasRoles(hostname, ServerRole.CoreServer) || installationParameters.HasRoles(hostname, ServerRole.ApplicationServer))
                {
                    installationType |= InstallationType.DefaultInstallation;
                }
                if (installationParameters.HasRoles(hostname, ServerRole.WebServer)
                    || installationParameters.HasRoles(hostname, ServerRole.IntranetServer)
                    || installationParameters.HasRoles(hostname, ServerRole.ComputeServer))
                {
                    installationType |= InstallationType.UpdateWebApplications;
                }
            }

            // Check for old config, to find out if files should be updated
            if (!installationParameters.HasRoles(hostname, ServerRole.CoreServer) && !installationParameters.HasRoles(hostname, ServerRole.ApplicationServer))
            {
                if (installationParameters.HasRoles(hostname, ServerRole.WebServer)
                    || installationParameters.HasRoles(hostname, ServerRole.IntranetServer)
                    || installationParameters.HasRoles(hostname, ServerRole.ComputeServer))
                {
                    // Plain assignment, not OR: any configured or derived flags are replaced on
                    // such hosts.
                    installationType = InstallationType.UpdateWebApplications;
                }
            }

            return installationType;
        }

        public static bool HasInstallationType(this IInstallationParameters installationParameters, InstallationType installationType)
        {
            return HasInstallationType(installationParameters, installationParameters.GetThisServer(), installationType);
        }

        public static bool HasInstallationType(this IInstallationParameters installationParameters, string hostName, InstallationType installationType)
        {
            // HasFlag is true only when every flag of installationType is set in the host's type;
            // a null hostName resolves to this server inside GetInstallationType.
            return installationParameters.GetInstallationType(hostName).HasFlag(installationType);
        }

        public static ServerRole GetServerRole(this IInstallationParameters installationParameters)
        {
            return GetServerRole(installationParameters, installationParameters.GetThisServer());
        }

        /// <summary>
        /// The host "ServerRole" value is used, then the global one; null, empty or whitespace
        /// throws with the host name in the message. The result is a flags value, so a host can
        /// hold several roles at once.
        /// </summary>
        public static ServerRole GetServerRole(this IInstallationParameters installationParameters, string hostname)
        {
            var serverRoleString = installationParameters.GetHostValueWithGlobalFallback(hostname, "ServerRole");
            if (string.IsNullOrWhiteSpace(serverRoleString))
            {
                throw new System.Exception("Server role is missing for host: " + hostname);
            }
            return ServerRoleUtils.Parse(serverRoleString);
        }

        public static string GetMetaDomain(this IInstallationParameters installationParameters, string domain)
        {
            // Empty string when the domain has no MetaDomain value.
            return installationParameters.GetDomainValue(domain, "MetaDomain", "");
        }

        public static string GetLicense(this IInstallationParameters installationParameters, string domain)
        {
            return installationParameters.GetDomainValue(domain, "License", "");
        }

        /// <summary>
        /// The role is resolved for this server, so this throws when no ServerRole is configured
        /// for it; a missing value or text Enum.TryParse rejects (it matches names
        /// case-sensitively) yields None.
        /// </summary>
        public static LoadBalancerType GetLoadBalancerType(this IInstallationParameters installationParameters)
        {
            LoadBalancerType loadBalancerType;
            return System.Enum.TryParse(installationParameters.GetRoleValueWithRoleFallback("LoadBalancerType", LoadBalancerType.None.ToString()), out loadBalancerType) ? loadBalancerType : LoadBalancerType.None;
        }

        /// <summary>
        /// Takes the role directly, so unlike the overload above it does not depend on this
        /// server's role being configured.
        /// </summary>
        public static LoadBalancerType GetLoadBalancerType(this IInstallationParameters installationParameters, ServerRole serverRole)
        {
            LoadBalancerType loadBalancerType;
            return System.Enum.TryParse(installationParameters.GetRoleValueWithRoleFallback(serverRole, "LoadBalancerType", LoadBalancerType.None.ToString()), out loadBalancerType) ? loadBalancerType : LoadBalancerType.None;
        }

        /// <summary>
        /// An explicit global "MetaServiceUri" value always wins. A default is built only when
        /// "TssServer" is set, otherwise it stays null: protocol from the core server's load
        /// balancer type and the TSS host's service certificate thumbprint, host from the CoreBase
        /// public address, else VelletecServicesBase, else empty, then port 23610, with the path
        /// WE.Platform.MetaService appended when "UseCoreMeta" is true.
        /// </summary>
        public static string MetaServiceUri(this IInstallationParameters installationParameters)
        {
            string defaultMetaServiceUri = null;
            var tssServer = installationParameters.GetValue("TssServer", "");
            if (!string.IsNullOrEmpty(tssServer))
            {
                var loadBalancerType = installationParameters.GetLoadBalancerType(ServerRole.CoreServer);
                var certificateThumbprint = installationParameters.GetHostValueWithGlobalFallback(tssServer, "CertificateThumbprintForServices");
                var webProtocol = GetWebProtocol(loadBalancerType, certificateThumbprint);
                // A null default makes a missing or unparsable address produce null, which lets
                // the ?? chain below move on to the next candidate.
                var publicAddressCoreBase = installationParameters.GetPublicAddressHost("CoreBase", null);
                var publicAddressVelletecBase = installationParameters.GetPublicAddressHost("VelletecServicesBase", null);
                var defaultHostname = publicAddressCoreBase ?? publicAddressVelletecBase ?? string.Empty;
                var useCoreMeta = bool.TryParse(installationParameters.GetValue("UseCoreMeta", "false"), out bool useCoreMetaValue) && useCoreMetaValue;
                defaultMetaServiceUri = useCoreMeta ? $"{webProtocol}://{defaultHostname}:23610/WE.Platform.MetaService/" : $"{webProtocol}://{defaultHostname}:23610/";
            }
            return installationParameters.GetValue("MetaServiceUri", defaultMetaServiceUri);
        }

        public static string GetWebProtocol(LoadBalancerType loadBalancerType, string certificateThumbprint)
        {
            // SSL termination at the load balancer forces https even when no certificate
            // thumbprint is configured.
            return loadBalancerType == LoadBalancerType.SslTermination
                       ? "https"
                       : GetWebProtocol(certificateThumbprint);
        }

        public static string GetWebProtocol(string certificateThumbprint)
        {
            // Any non-blank thumbprint means https; null, empty or whitespace means http.
            return string.IsNullOrWhiteSpace(certificateThumbprint) == false
                                       ? "https"
                                       : "http";
        }

        /// <summary>
        /// Returns only the host part of the stored public address, without scheme, port or path. A
        /// null, relative or malformed address makes the Uri constructor throw, and the exception
        /// is swallowed in favour of defaultValue.
        /// </summary>
        public static string GetPublicAddressHost(this IInstallationParameters installationParameters, string key, string defaultValue = "")
        {
            var publicAddress = installationParameters.GetPublicAddress(key);
            try
            {
                var uri = new System.Uri(publicAddress);
                return uri.Host;
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public static string GetPassword(this IInstallationParameters installationParameters, string key, string defaultPassword = "")
        {
            // The default passes through decryption as well, so an encrypted default is returned
            // as plain text.
            var encryptedPassword = installationParameters.GetValue(key, defaultPassword);
            return EnsureDecrypted(encryptedPassword);
        }

        public static string GetDomainPassword(this IInstallationParameters installationParameters, string domain, string key, string defaultPassword = "")
        {
            // No fallback to global values here; GetPasswordWithGlobalFallback covers that case.
            var password = installationParameters.GetDomainValue(domain, key, defaultPassword);
            return EnsureDecrypted(password);
        }

        public static string GetDomainPassword(this IInstallationParameters installationParameters, string domain, SubSystem subSystem, string key, string defaultPassword = "")
        {
            // Reads the domain-subsystem level only, without domain or global fallback or an
            // enabled-subsystem check.
            var password = installationParameters.GetDomainValue(domain, subSystem, key, defaultPassword);
            return EnsureDecrypted(password);
        }

        public static void AddPassword(this IInstallationParameters installationParameters, string key, string password)
        {
            // EnsureEncrypted leaves already-encrypted input untouched, so storing a value read
            // back raw does not encrypt it twice.
            var encryptedPassword = EnsureEncrypted(password);
            installationParameters.AddValue(key, encryptedPassword);
        }

        public static void AddDomainPassword(this IInstallationParameters installationParameters, string domain, string key, string password)
        {
            var encryptedPassword = EnsureEncrypted(password);
            installationParameters.AddDomainValue(domain, key, encryptedPassword);
        }

        public static void AddCustomerPassword(this IInstallationParameters installationParameters, string customerName, string key, string password)
        {
            var encryptedPassword = EnsureEncrypted(password);
            installationParameters.AddCustomerValue(customerName, key, encryptedPassword);
        }

        public static void AddDomainPassword(this IInstallationParameters installationParameters, string domain, SubSystem subSystem, string key, string password)
        {
            var encryptedPassword = EnsureEncrypted(password);
            installationParameters.AddDomainValue(domain, subSystem, key, encryptedPassword);
        }

        /// <summary>
        /// Returns the value stored in the <see cref="IInstallationParameters"/> object for the specified domain,
        /// or the value stored as a global value if no value exists.
        /// </summary>
        /// <param name="installationParameters">Installation parameters</param>
        /// <param name="domain">Domain name</param>
        /// <param name="key">Key</param>
        /// <param name="defaultValue">Default value if no value exists</param>
        /// <returns>The domain value, the global value or the default value</returns>
        public static string GetWithGlobalFallback(this IInstallationParameters installationParameters, string domain, string key, string defaultValue = "")
        {
            // SubSystem.NA skips the enabled-subsystem check in the method below, and the lookup
            // still tries the NA subsystem level before the domain and global levels.
            return GetWithDomainAndGlobalFallback(installationParameters, domain, SubSystem.NA, key, defaultValue);
        }

        /// <summary>
        /// When a real subsystem is disabled for the domain, defaultValue is returned at once
        /// without consulting the global value. Otherwise the order is subsystem, then domain, then
        /// global; ?? skips only null, so a non-null narrower result, even an empty string, ends
        /// the chain.
        /// </summary>
        public static string GetWithDomainAndGlobalFallback(this IInstallationParameters installationParameters, string domain, SubSystem subSystem, string key, string defaultValue = "")
        {
            if (subSystem != SubSystem.NA && !installationParameters.IsEnabledDomain(domain, subSystem))
            {
                return defaultValue;
            }

            return installationParameters.GetDomainValue(domain, subSystem, key, null) ??
                installationParameters.GetDomainValue(domain, key, null) ??
                installationParameters.GetValue(key, defaultValue);
        }

        public static string GetCustomerValueWithGlobalFallback(this IInstallationParameters installationParameters, string customerName, string key, string defaultValue = "")
        {
            // Customer value first; a null result falls back to the global key and then the
            // default.
            return installationParameters.GetCustomerValue(customerName, key, null) ?? installationParameters.GetValue(key, defaultValue);
        }

        public static string GetCustomerPassword(this IInstallationParameters installationParameters, string customerName, string key, string defaultValue = "")
        {
            // No global fallback; the customer value or the default is decrypted if it is
            // ciphertext.
            var encrypted = installationParameters.GetCustomerValue(customerName, key, defaultValue);
            return EnsureDecrypted(encrypted);
        }

        public static string GetCustomerPasswordWithGlobalFallback(this IInstallationParameters installationParameters, string customerName, string key, string defaultValue = "")
        {
            // Fallback happens on the encrypted strings; decryption runs once on whichever value
            // was found.
            var encrypted = installationParameters.GetCustomerValue(customerName, key, null) ?? installationParameters.GetValue(key, defaultValue);
            return EnsureDecrypted(encrypted);
        }


        public static string GetPasswordWithGlobalFallback(this IInstallationParameters installationParameters, string domain, string key, string defaultValue = "")
        {
            // Uses SubSystem.NA, so no enabled-subsystem check applies.
            return GetPasswordWithDomainAndGlobalFallback(installationParameters, domain, SubSystem.NA, key, defaultValue);
        }

        public static string GetPasswordWithDomainAndGlobalFallback(this IInstallationParameters installationParameters, string domain, SubSystem subSystem, string key, string defaultValue = "")
        {
            // For a disabled subsystem this is defaultValue, which is then also passed through
            // decryption.
            var encrypted = GetWithDomainAndGlobalFallback(installationParameters, domain, subSystem, key, defaultValue);

            return EnsureDecrypted(encrypted);
        }

        public static string GetHostValueWithGlobalFallback(this IInstallationParameters installationParameters, string hostname, string key, string defaultValue = "")
        {
            // Host value first; null falls back to the global key and then the default.
            return installationParameters.GetHostValue(hostname, key, null) ?? installationParameters.GetValue(key, defaultValue);
        }

        public static string GetRoleValueWithGlobalFallback(this IInstallationParameters installationParameters, ServerRole serverRole, string key, string defaultValue = "")
        {
            // Role value first; null falls back to the global key and then the default.
            return installationParameters.GetRoleValue(serverRole, key, null) ?? installationParameters.GetValue(key, defaultValue);
        }

        public static string GetRoleValueWithRoleFallback(this IInstallationParameters installationParameters, string key, string defaultValue = "")
        {
            // Throws when this server has no configured ServerRole, because GetServerRole requires
            // one.
            var serverRole = installationParameters.GetServerRole();
            return installationParameters.GetRoleValueWithRoleFallback(serverRole, key, defaultValue);
        }

        /// <summary>
        /// Role flags are checked in a fixed priority: web, intranet, application, core, and the
        /// first non-empty role value wins before the global value. Unlike the ?? fallbacks, an
        /// empty role value is skipped here. Example: role WebServer|CoreServer with an empty web
        /// value and core value "X" returns "X".
        /// </summary>
        public static string GetRoleValueWithRoleFallback(this IInstallationParameters installationParameters, ServerRole serverRole, string key, string defaultValue = "")
        {
            if (serverRole.HasFlag(ServerRole.WebServer))
            {
                var webValue = installationParameters.GetRoleValue(ServerRole.WebServer, key);
                if (!string.IsNullOrEmpty(webValue))
                {
                    return webValue;
                }
            }

            if (serverRole.HasFlag(ServerRole.IntranetServer))
            {
                var intranetValue = installationParameters.GetRoleValue(ServerRole.IntranetServer, key);
                if (!string.IsNullOrEmpty(intranetValue))
                {
                    return intranetValue;
                }
            }

            if (serverRole.HasFlag(ServerRole.ApplicationServer))
            {
                var appValue = installationParameters.GetRoleValue(ServerRole.ApplicationServer, key);
                if (!string.IsNullOrEmpty(appValue))
                {
                    return appValue;
                }
            }

            if (serverRole.HasFlag(ServerRole.CoreServer))
            {
                var coreValue = installationParameters.GetRoleValue(ServerRole.CoreServer, key);
                if (!string.IsNullOrEmpty(coreValue))
                {
                    return coreValue;
                }
            }
            return installationParameters.GetValue(key, defaultValue);
        }

        public static string GetThisServer(this IInstallationParameters installationParameters)
        {
            // Looks up "ThisServer" in the section of the machine's own host name, so
            // configuration can name this machine differently; when that value is null the machine
            // name itself is used.
            return installationParameters.GetHostValue(EnvironmentUtil.Hostname, "ThisServer") ?? EnvironmentUtil.Hostname;
        }

        public static bool HasAnyOfRoles(this IInstallationParameters installationParameters, ServerRole serverRoles)
        {
            // Split breaks the combined flags into separate roles and the result is true if this
            // server has any one of them, whereas HasRoles needs every flag.
            return serverRoles.Split().Any(installationParameters.HasRoles);
        }

        public static bool HasAnyOfRoles(this IInstallationParameters installationParameters, string hostName, ServerRole serverRoles)
        {
            // Same as above for a named host; each check goes through GetServerRole and throws if
            // the host has no role.
            return serverRoles.Split().Any(serverRole => HasRoles(installationParameters, hostName, serverRole));
        }

        public static bool HasRoles(this IInstallationParameters installationParameters, ServerRole serverRole)
        {
            return HasRoles(installationParameters, installationParameters.GetThisServer(), serverRole);
        }

        public static bool HasRoles(this IInstallationParameters installationParameters, string hostName, ServerRole serverRole)
        {
            // HasFlag needs every bit of serverRole: asking WebServer|CoreServer is true only when
            // the host holds both roles.
            return installationParameters.GetServerRole(hostName).HasFlag(serverRole);
        }

        /// <summary>
        /// Null or empty input is returned unchanged so "no password" stays empty. A successful
        /// Decrypt is the test for text already in encrypted form; only otherwise is a new instance
        /// filled by Encrypt and its ToString returned as the stored value.
        /// </summary>
        public static string EnsureEncrypted(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return password;
            }

            var encryptor = new TitanCryptString();
            if (encryptor.Decrypt(password))
            {
                // password already encrypted
                return password;
            }

            var titanCryptString = new TitanCryptString();
            titanCryptString.Encrypt(password);
            return titanCryptString.ToString();
        }

        /// <summary>
        /// When Decrypt fails the input is treated as plain text and returned as is, so unencrypted
        /// values in configuration still work; on success ToString yields the plain text.
        /// </summary>
        private static string EnsureDecrypted(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return password;
            }

            var titanCryptString = new TitanCryptString();
            if (!titanCryptString.Decrypt(password))
            {
                return password;
            }

            return titanCryptString.ToString();
        }

        /// <summary>
        /// Only the listed database keys can be redirected: for them the domain-subsystem value
        /// "ShareDatabaseWithDomain" names the domain to read from, defaulting to domainId itself.
        /// Example: key "Database" with ShareDatabaseWithDomain "D2" returns "D2"; any other key
        /// returns domainId. Key matching is exact and case-sensitive.
        /// </summary>
        public static string GetDomainToReadFrom(this IInstallationParameters installationParameters, string domainId, SubSystem subSystem, string key)
        {
            var databaseKeys = new[] {"DatabaseConnect",
                                              "DatabaseType",
                                              "SystemDbUser",
                                              "SystemDbUserPwd",
                                              "Database",
                                              "TableOwner",
                                              "TableOwnerPassword",
                                              "DatabaseUser",
                                              "DatabasePassword"};
            if (!databaseKeys.Contains(key))
            {
                return domainId;
            }

            return installationParameters.GetDomainValue(domainId, subSystem, "ShareDatabaseWithDomain", domainId);
        }

        public static bool HasAnyLifecareSubSystem(this IInstallationParameters installationParameters)
        {
            // Only these seven subsystems count, each checked for this server; evaluation stops at
            // the first enabled one.
            return installationParameters.IsEnabled(SubSystem.KIR)
                || installationParameters.IsEnabled(SubSystem.KAR)
                || installationParameters.IsEnabled(SubSystem.FTB)
                || installationParameters.IsEnabled(SubSystem.IFO)
                || installationParameters.IsEnabled(SubSystem.VOO)
                || installationParameters.IsEnabled(SubSystem.BOU)
                || installationParameters.IsEnabled(SubSystem.EcPlanning);
        }

        public static IEnumerable<SubSystem> GetSubSystems(this IInstallationParameters installationParameters, string domainId)
        {
            // Every SubSystem value, NA included, is tested against IsEnabledDomain; the query is
            // deferred, so it is re-evaluated against current parameters each time it is
            // enumerated.
            return System.Enum.GetValues(typeof(SubSystem))
                .Cast<SubSystem>()
                .Where(subSystem => installationParameters.IsEnabledDomain(domainId, subSystem));
        }

        public static bool OnlyClassic(this IInstallationParameters installationParameters)
        {
            // A missing "OnlyClassic" value is read as the string "false" before IsBool(true) is
            // applied.
            return installationParameters.GetValue("OnlyClassic", "false").IsBool(true);
        }
    }
}
