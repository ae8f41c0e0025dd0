/*
 * Base class for validators that check installation parameters before setup runs. Subclasses
 * implement CheckParameters and call the protected checks, typically CheckParametersCommon plus
 * domain- and subsystem-specific ones. Each check reads InstallContext.InstallationParameters,
 * returns whether it passed, and records failures in ParameterErrors through AddParameterError.
 * Only the first error for each parameter key is kept, so the list holds at most one entry per key
 * however many domains fail it.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public abstract class DependencyValidator
    {
        protected readonly InstallContext InstallContext;
        /// <summary>
        /// Read through on every access, so it follows the context's current parameters.
        /// </summary>
        protected IInstallationParameters InstallationParameters { get { return InstallContext.InstallationParameters; } }

        /// <summary>
        /// Starts empty in the constructor and is only added to here, so running the checks twice
        /// on one instance keeps the earlier errors.
        /// </summary>
        protected List<ParameterItem> ParameterErrors { get; set; }

        protected DependencyValidator(InstallContext installContext)
        {
            InstallContext = installContext;
            ParameterErrors = new List<ParameterItem>();
        }
        
        /// <summary>
        /// Checks the system database user and password only for servers with the New or Update
        /// role; for any other role it returns true and records nothing.
        /// </summary>
        protected bool IsValidSystemDbParameters(string domain, SubSystem subSystem)
        {
            if (domain == null) { throw new System.ArgumentNullException("domain"); }

            var serverRole = InstallationParametersUtil.GetServerRole(InstallationParameters);
            if (!serverRole.HasFlag(ServerRole.Update) && !serverRole.HasFlag(ServerRole.New))
            {
                return true;
            }

            var isValid = true;

            var user = InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, subSystem, "SystemDbUser", "");
            // The resolved user name is passed along to the password lookup on InstallContext.
            var pwd = InstallContext.GetPasswordWithGlobalFallback(domain, subSystem, "SystemDbUserPwd", user);

            if (string.IsNullOrEmpty(user))
            {
                var error = string.Format("User can't be empty for domain {0} system {1}", domain, subSystem);
                AddParameterError("SystemDbUser", user, error);
                isValid = false;
            }

            // The empty check and the over-30 check exclude each other and both record under
            // SystemDbUserPwd, so a 31-character password gets only the length error.
            if (pwd.Length == 0)
            {
                var error = string.Format("Password can't be empty for domain {0} system {1}", domain, subSystem);
                AddParameterError("SystemDbUserPwd", pwd, error);
                isValid = false;
            }
            if (pwd.Length > 30)
            {
                var error = string.Format("Password can't be longer than 30 characters for domain {0} system {1}", domain, subSystem);
                AddParameterError("SystemDbUserPwd", pwd, error);
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// With fallback the password may come from the domain-and-subsystem or the global level;
        /// without it only the domain level is read, and when subSystem is All the overload without
        /// a subsystem is used.
        /// </summary>
        protected bool IsValidPasswordParameter(string domain, SubSystem subSystem, string parameterName, bool fallback = false)
        {
            if (domain == null) { throw new System.ArgumentNullException("domain"); }

            var isValid = true;
            string pwd;

            if (fallback)
            {
                pwd = InstallationParametersUtil.GetPasswordWithDomainAndGlobalFallback(InstallationParameters, domain, subSystem, parameterName, "");
            }
            else
            {
                pwd = subSystem == SubSystem.All
                    ? InstallationParametersUtil.GetDomainPassword(InstallationParameters, domain, parameterName, "")
                    : InstallationParametersUtil.GetDomainPassword(InstallationParameters, domain, subSystem, parameterName, "");
            }

            if (pwd.Length == 0)
            {
                var error = string.Format("Missing parameter for domain {0} system {1}", domain, subSystem);
                AddParameterError(parameterName, pwd, error);
                isValid = false;
            }

            if (pwd.Length > 30)
            {
                var error = string.Format("Password can't be longer than 30 characters for domain {0} system {1}", domain, subSystem);
                AddParameterError(parameterName, pwd, error);
                isValid = false;
            }
            return isValid;
        }

        protected bool IsValidDatabaseTypeParameter(string parameterName)
        {
            var isValid = true;
            // A missing parameter defaults to "SqlServer" and so passes; the comparison ignores
            // case, so "oracle" passes and "MySql" fails.
            var paramterValue = InstallationParameters.GetValue(parameterName, "SqlServer");
            if (!paramterValue.Equals("SqlServer", System.StringComparison.InvariantCultureIgnoreCase) && !paramterValue.Equals("ORACLE", System.StringComparison.InvariantCultureIgnoreCase))
            {
                AddParameterError(parameterName, InstallationParameters.GetValue(parameterName, "SqlServer"), "This parameter can only be set to \"SqlServer\" or \"Oracle\"!");
                isValid = false;
            }

            return isValid;
        }

        protected bool IsValidLicenseParameter(string domain)
        {
            var isValid = true;

            try
            {
                // The license is only parsed here; any exception from GetLicense counts as
                // invalid, and the raw License value of the domain is recorded.
                InstallationParametersUtil.GetLicense(InstallationParameters, domain);
            }
            catch (System.Exception)
            {
                AddParameterError("License", InstallationParameters.GetDomainValue(domain, "License", ""), string.Format("Invalid license parameter for domain {0}", domain));
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// There are three overloads: global, domain, and domain plus subsystem; only the last one
        /// can use global fallback.
        /// </summary>
        protected bool IsValidParameter(string parameterName)
        {
            var isValid = true;
            if (InstallationParameters.GetValue(parameterName, "").Length == 0)
            {
                AddParameterError(parameterName, InstallationParameters.GetValue(parameterName, ""), "Missing parameter");
                isValid = false;
            }

            return isValid;
        }

        protected bool IsValidParameter(string domain, string parameterName)
        {
            var isValid = true;
            if (InstallationParameters.GetDomainValue(domain, parameterName, "").Length == 0)
            {
                AddParameterError(parameterName, InstallationParameters.GetDomainValue(domain, parameterName, ""), string.Format("Missing parameter for domain {0}", domain));
                isValid = false;
            }
           
            return isValid;
        }

        protected bool IsValidParameter(string domain, SubSystem subSystem, string parameterName, bool fallback = false )
        {
            var isValid = true;
            var value = fallback 
                ? InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, subSystem, parameterName, "")
                : InstallationParameters.GetDomainValue(domain, subSystem, parameterName, "");

            if (value.Length == 0)
            {
                AddParameterError(parameterName, value, string.Format("Missing parameter for domain {0} system {1}", domain, subSystem));
                isValid = false;
            }
            return isValid;           
        }

        /// <summary>
        /// Returns nothing, so a failed maintenance-job check shows only as a recorded error.
        /// </summary>
        private void IsValidMaintenanceJobParameter(string jobName, string parameterName)
        {
            if (InstallationParameters.GetMaintenanceJobParameter(jobName, parameterName, "").Length == 0)
            {
                AddParameterError(parameterName, InstallationParameters.GetMaintenanceJobParameter(jobName, parameterName, ""), "Missing parameter");
            }
        }

        /// <summary>
        /// Only domains enabled for this subsystem on this server are checked. System database
        /// credentials are checked only for the New or Update roles and when ManageDatabase is set;
        /// DatabaseConnect, with fallback, is required for every enabled domain.
        /// </summary>
        protected bool IsValidDatabaseConfig(IEnumerable<string> domains, SubSystem subSystem)
        {
            var isValid = true;

            foreach (var domain in domains)
            {
                if (InstallationParameters.IsEnabledDomain(domain, subSystem, InstallationParametersUtil.GetThisServer(InstallationParameters)))
                {
                    var serverRole = InstallationParametersUtil.GetServerRole(InstallationParameters);
                    if (serverRole.HasFlag(ServerRole.New) || serverRole.HasFlag(ServerRole.Update))
                    {
                        if (DatabaseManaged(domain, subSystem))
                        {
                            if (!IsValidSystemDbParameters(domain, subSystem))
                            {
                                isValid = false;
                            }
                        }
                    }
                    if (!IsValidParameter(domain, subSystem, "DatabaseConnect", true))
                    {
                        isValid = false;
                    }

                }
            }

            return isValid;
        }

        protected bool IsTargetDirectoryValid()
        {
            var isValid = true;

            if (InstallContext.TargetDirectory.Length == 0)
            {
                AddParameterError("TargetDir", InstallContext.TargetDirectory, "Missing parameter");
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// The version must be exactly 1; any other value records an error under "Version".
        /// </summary>
        private void IsValidVersion()
        {
            if (InstallationParametersUtil.GetVersion(InstallationParameters) != 1)
            {
                AddParameterError("Version", InstallationParametersUtil.GetVersion(InstallationParameters).ToString(), "Invalid installation parameters version");
            }
        }

        private bool DatabaseManaged(string domain, SubSystem subSystem)
        {
            // ManageDatabase is resolved with domain and global fallback, defaults to "false", and
            // is then passed through IsBool(true).
            return InstallationParametersUtil.GetWithDomainAndGlobalFallback(InstallationParameters, domain, subSystem, "ManageDatabase", "false").IsBool(true);
        }

        /// <summary>
        /// The results of the individual checks are dropped here and show only in ParameterErrors;
        /// maintenance-job parameters are required only for jobs that exist.
        /// </summary>
        protected void CheckParametersCommon(IEnumerable<string> domains)
        {
            IsTargetDirectoryValid();

            IsValidVersion();
            IsValidParameter("TssServer");
            IsValidParameter("TssAdmin");

            if (InstallationParameters.DoMaintenanceJobExist("ExportLogs"))
            {
                IsValidMaintenanceJobParameter("ExportLogs", "ExportDirectory");
                IsValidMaintenanceJobParameter("ExportLogs", "MonthsInTss");
                IsValidMaintenanceJobParameter("ExportLogs", "MonthsInDatabase");
            }

            if (InstallationParameters.DoMaintenanceJobExist("BackupTss"))
            {
                IsValidMaintenanceJobParameter("BackupTss", "TssDestinationDirectory");
                IsValidMaintenanceJobParameter("BackupTss", "ConfigurationDestinationDirectory");
            }

            // Example: two domains with bad licenses record only the first domain's error, because
            // both use the key "License".
            foreach (var domain in domains)
            {
                IsValidLicenseParameter(domain);
            }
        }

        /// <summary>
        /// Keys are compared ordinally, so a later error for a key that is already present is
        /// dropped, even if its message differs.
        /// </summary>
        protected void AddParameterError(string key, string value, string error)
        {
            if (System.Linq.Enumerable.All(ParameterErrors, p => p.Key != key))
            {
                ParameterErrors.Add(new ParameterItem
                {
                    Key = key,
                    Value = value,
                    Error = error
                });
            }
        }

        public abstract IEnumerable<ParameterItem> CheckParameters(IEnumerable<string> domains);
    }
}
