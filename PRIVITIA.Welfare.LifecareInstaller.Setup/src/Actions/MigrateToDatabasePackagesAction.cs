/*
 * Copies database connection settings from the installation parameters into the configuration
 * store, but only where the store lacks a complete set. Run walks every domain name and, for each
 * enabled subsystem, calls MoveDatabaseSettings with that subsystem's fixed database identifier.
 * Failures are logged and collected, so every domain is still attempted before one ActionException
 * is thrown. MoveDatabaseSettings gets candidate settings from
 * GetDbSettingsFromInstallationParameters. IsValid is the completeness test applied both to what
 * the store holds and to what the parameters offer.
 */
using System;
using System.Linq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.Entities;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class MigrateToDatabasePackagesAction : BaseAction, IAction
    {
        public string Description
        {
            get { return "Preparing database settings"; }
        }

        public MigrateToDatabasePackagesAction(IInstallContext installContext)
            : base(installContext)
        {
        }

        public bool ShouldBeAdded()
        {
            // "true" is passed as the fallback for ManageDatabase. The action also requires an
            // existing installation, so first-time installs skip it.
            return InstallationParameters.GetValue("ManageDatabase", "true").IsBool(true) 
                && InstallContext.ExistingInstallationInfo.Installed;
        }

        protected override void Run()
        {
            // Stays true only if every attempted subsystem succeeds. A failure does not break the
            // loop, so the remaining subsystems and domains are still processed.
            bool success = true;

            foreach (var domain in
                InstallationParameters.DomainNames)
            {
                if (InstallationParameters.IsEnabledDomain(domain, SubSystem.Common)
                    && !MoveDatabaseSettings(domain, SubSystem.Common, "KI0"))
                {
                    success = false;
                }

                if (InstallationParameters.IsEnabledDomain(domain, SubSystem.Interne)
                    && !MoveDatabaseSettings(domain, SubSystem.Interne, "KIF"))
                {
                    success = false;
                }

                if (InstallationParameters.IsEnabledDomain(domain, SubSystem.Edu)
                    && !MoveDatabaseSettings(domain, SubSystem.Edu, "EKO"))
                {
                    success = false;
                }

                if (InstallationParameters.IsEnabledDomain(domain, SubSystem.Check)
                    && !MoveDatabaseSettings(domain, SubSystem.Check, "LD0"))
                {
                    success = false;
                }

                if (InstallationParameters.IsEnabledDomain(domain, SubSystem.Health)
                    && !MoveDatabaseSettings(domain, SubSystem.Health, "KQ0"))
                {
                    success = false;
                }

                if (InstallationParameters.IsEnabledDomain(domain, SubSystem.Bvb)
                    && !MoveDatabaseSettings(domain, SubSystem.Bvb, "KJ1"))
                {
                    success = false;
                }
            }

            // One aggregated exception after all domains; the per-subsystem details are already in
            // the log written by MoveDatabaseSettings.
            if (!success)
            {
                throw new ActionException("Failed to migrate database settings!");
            }
        }

        /// <summary>
        /// Returns true when settings were written and also when there was nothing to do: an
        /// unregistered domain, already complete stored settings, or incomplete parameters. Returns
        /// false only when an exception was caught and logged.
        /// </summary>
        private bool MoveDatabaseSettings(string domain, SubSystem subSystem, string databaseIdentifier)
        {
            try
            {
                var metaDomain = InstallationParametersUtil.GetMetaDomain(InstallationParameters, domain);

                // A meta domain not registered with the configuration manager has nowhere to
                // receive settings, so it counts as success.
                if (!InstallContext.ConfigurationManager.ListDomains()
                        .Any(d => d.DomainId.Equals(metaDomain)))
                {
                    return true;
                }

                var commandProcessor = new CommandProcessor(new ExecutionContext());
                var dbRepository = new DatabaseSettingsRepository(databaseIdentifier,
                    metaDomain, InstallContext.ConfigurationManager, commandProcessor, string.Empty);

                // Complete settings already in the store win; the parameters never overwrite them.
                if (IsValid(dbRepository.GetDatabaseSettings()))
                {
                    return true;
                }

                // Null means the parameters are incomplete, which is treated as nothing to migrate
                // rather than as an error.
                var dbSettings = GetDbSettingsFromInstallationParameters(domain, subSystem);
                if (dbSettings == null)
                {
                    return true;
                }

                dbRepository.SetDatabaseSettings(dbSettings);

                return true;
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed so Run can go on with other subsystems and
                // domains.
                Log.TraceMsg(LogEventType.Error, e,
                    "Failed to migrate " + databaseIdentifier + " database settings for " + domain);
            }

            return false;
        }

        private DatabaseSettings GetDbSettingsFromInstallationParameters(string domain, SubSystem subSystem)
        {
            // A non-blank ShareDatabaseWithDomain redirects every lookup below to that domain.
            // Example: domain A with ShareDatabaseWithDomain "B" reads B's Database, TableOwner
            // and DatabaseUser values, but they are stored for A.
            var shareDatabaseDomain =
                InstallationParameters.GetDomainValue(domain, subSystem, "ShareDatabaseWithDomain");
            var databaseDomain = string.IsNullOrWhiteSpace(shareDatabaseDomain) ? domain : shareDatabaseDomain;

            var dbSettings = new DatabaseSettings
            {
                Source = InstallationParametersUtil.GetWithDomainAndGlobalFallback(
                    InstallationParameters, databaseDomain, subSystem, "DatabaseConnect"),
                Name = InstallationParameters.GetDomainValue(
                    databaseDomain, subSystem, "Database"),
                Schema = InstallationParameters.GetDomainValue(
                    databaseDomain, subSystem, "Database"),
                InstallationUser = InstallationParameters.GetDomainValue(
                    databaseDomain, subSystem, "TableOwner"),
                InstallationPassword = InstallationParametersUtil.GetDomainPassword(
                    InstallationParameters, databaseDomain, subSystem, "TableOwnerPassword"),
                ApplicationUser = InstallationParameters.GetDomainValue(
                    databaseDomain, subSystem, "DatabaseUser"),
                ApplicationPassword = InstallationParametersUtil.GetDomainPassword(
                    InstallationParameters, databaseDomain, subSystem, "DatabasePassword"),
            };

            // Null is returned instead of a partial set, so SetDatabaseSettings only ever receives
            // settings that pass IsValid.
            return !IsValid(dbSettings) ? null : dbSettings;
        }

        /// <summary>
        /// All six checked fields must be non-blank; whitespace-only counts as missing, and Schema
        /// is not checked.
        /// </summary>
        private static bool IsValid(DatabaseSettings databaseSettings)
        {
            return !string.IsNullOrWhiteSpace(databaseSettings.Source) &&
                   !string.IsNullOrWhiteSpace(databaseSettings.Name) &&
                   !string.IsNullOrWhiteSpace(databaseSettings.InstallationUser) &&
                   !string.IsNullOrWhiteSpace(databaseSettings.InstallationPassword) &&
                   !string.IsNullOrWhiteSpace(databaseSettings.ApplicationUser) &&
                   !string.IsNullOrWhiteSpace(databaseSettings.ApplicationPassword);
        }
    }
}
