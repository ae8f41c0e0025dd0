/*
 * Deploys a database package to every environment domain that has the feature trigger set. For
 * each such domain it either creates the database and runs the full installation prm, or upgrades
 * an existing database script by script up to the configured target level. Only domains that own
 * the database are installed, and the other domains then get a copy of the owner's database
 * settings, so the owner loop must run first. After the base install, licensed add-on tasks, data
 * selection scripts and every RunDirect file run over one open connection, each SQL script in its
 * own transaction. Parse walks the same prm files, license tasks and RunDirect scripts through the
 * parsers without executing anything. A failing owner domain is logged and counted so the rest
 * still run, and one exception at the end reports the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Data;
using Microsoft.Data.SqlClient;

using Version = System.Version;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Data;
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.Meta;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Extensions;
using WE.Deploy.Interfaces;
using WE.Deploy.Parsers;

namespace WE.Deploy.Actions
{
    /// <summary>
    /// Install and Parse are the entry points and everything else is a helper step. When both
    /// injected repositories are null, the production path is taken: databases are created through
    /// CreateDatabaseAction.Create, and classic databases get their TSS settings written. A
    /// non-null _databaseRepository turns the TSS settings write off.
    /// </summary>
    public class DatabasePackageAction : DatabaseActionBase
    {
        public DeployContext DeployContext { get; }
        public IisAppConfig Config { get; }

        /// <summary>
        /// Root folder of the unpacked package, used for the script repository, the RunDirect
        /// folder and every install context.
        /// </summary>
        private readonly string _packagePath;
        /// <summary>
        /// Decides per domain whether Config.FeatureTrigger applies; domains without it are skipped
        /// by both Install and Parse and are not counted as failures.
        /// </summary>
        private readonly IFeatureControl _featureControl;
        /// <summary>
        /// Null in production. When set, database creation goes through the injected repositories
        /// and TSS settings are never written.
        /// </summary>
        private readonly IDatabaseRepository _databaseRepository;
        /// <summary>
        /// Handed to every install context built for an owner domain. In CreateDatabase, a table
        /// owner from its installation configuration takes precedence over Config.DatabaseSchema.
        /// </summary>
        private readonly IDatabaseSettingsRepository _databaseSettingsRepository;

        /// <summary>
        /// Constructor for the non-test world
        /// </summary>
        public DatabasePackageAction(DeployContext context, IisAppConfig config, string packagePath)
                : this(context, config, packagePath, new FeatureControlImpl(context.ConfigurationManager), null, null)
        {
        }

        /// <summary>
        /// Constructor for the test world
        /// </summary>
        public DatabasePackageAction(DeployContext context, IisAppConfig config, string packagePath, IFeatureControl featureControl, IDatabaseRepository databaseRepository, IDatabaseSettingsRepository databaseSettingsRepository)
        {
            // The production constructor passes a new FeatureControl and two null repositories,
            // which selects the production branches in CreateDatabase, Install and the non-owner
            // loop.
            DeployContext = context;
            Config = config;
            _packagePath = packagePath;
            _featureControl = featureControl;
            _databaseRepository = databaseRepository;
            _databaseSettingsRepository = databaseSettingsRepository;
        }

        /// <summary>
        /// Selects what Parse checks: NewInstall walks the full installation prm, and Upgrade walks
        /// the upgrade scripts that match between a given baseline version and the target level.
        /// </summary>
        public enum ParseType
        {
            NewInstall,
            Upgrade
        }

        public void Install()
        {
            // One script repository over the package folder is shared by all domains, including
            // the non-owner loop.
            var scripts = new ScriptFileRepository(_packagePath);
            var domains = DeployContext.EnvironmentDomains;

            // Only install the database for domains that own it.
            var failed = 0;
            // Shared databases must be created or upgraded once, so only the domain that
            // IsOwnerOfDatabase reports as owner of Config.DatabaseIdentifier runs the install.
            foreach (var domain in domains.Where(d => DeployContext.EnvironmentConfigRepository.IsOwnerOfDatabase(d.DomainId, Config.DatabaseIdentifier)))
            {
                // Each owner domain has its own try, so one failure does not stop the others; the
                // exception is logged in full and counted in failed.
                try
                {
                    if (!_featureControl.HasFeature(domain, Config.FeatureTrigger))
                    {
                        continue;
                    }

                    // check if we should pickup a specific database family
                    if (!string.IsNullOrWhiteSpace(Config.DatabaseFamily))
                    {
                        // This exception is caught below and counted, so with a family configured
                        // every enabled owner domain fails and Install throws at the end.
                        throw new NotImplementedException("No support for database family in installation.config for database packages");
                    }

                    // Per-domain admin credentials may be null; the log line shows only the source
                    // and user name. Non-blank values override the environment variables in
                    // CreateDatabase.
                    var databaseSourceAndAdminCredentials = DeployContext.EnvironmentConfigRepository.GetAdminCredentials(false, domain.DomainId);
                    DeployContext.Log.ReportInformation($"Installing database for domain {domain.DomainId} (SqlSource={databaseSourceAndAdminCredentials?.SqlSource} SqlUsername={databaseSourceAndAdminCredentials?.SqlUsername}).");

                    Install(scripts, domain, databaseSourceAndAdminCredentials);
                }
                catch (Exception exc)
                {
                    DeployContext.Log.ReportError($"Failed to install database package for domain {domain.DomainId}.{Environment.NewLine}  Exception: {exc}");
                    failed++;
                }
            }

            // copy the owner's database settings to the non-owner domains
            foreach (var domain in domains.Where(d => !DeployContext.EnvironmentConfigRepository.IsOwnerOfDatabase(d.DomainId, Config.DatabaseIdentifier)))
            {
                if (!_featureControl.HasFeature(domain, Config.FeatureTrigger))
                {
                    continue;
                }

                // Non-owner domains are handled outside any try, so an exception here leaves
                // Install at once, before the failure total is checked.
                var ownerDomain = DeployContext.EnvironmentConfigRepository.GetDatabaseOwnerDomain(domain.DomainId, Config.DatabaseIdentifier);

                // Copy database settings owner->domain
                var commandProcessor = new CommandProcessor(new ExecutionContext());
                // Settings are read once from the owner domain's repository and written unchanged
                // into this domain's repository, so both domains describe the same database.
                var ownerSettingsRepository = new DatabaseSettingsRepository(Config.DatabaseIdentifier, ownerDomain, DeployContext.ConfigurationManager, commandProcessor, string.Empty);
                var ownerDatabaseSettings = ownerSettingsRepository.GetDatabaseSettings();

                var domainSettingsRepository = new DatabaseSettingsRepository(Config.DatabaseIdentifier, domain.DomainId, DeployContext.ConfigurationManager, commandProcessor, string.Empty);
                domainSettingsRepository.SetDatabaseSettings(ownerDatabaseSettings);

                // The context is built on the owner's settings repository, so TSS settings written
                // for a classic database describe the owner's database.
                var context = DatabaseInstallContext.Create(DeployContext, Config, scripts, domain, _packagePath, ownerSettingsRepository);
                if (context.IsClassic && _databaseRepository == null)
                {
                    WriteTssDatabaseSettings(context);
                }

                DeployContext.Log.ReportInformation($"Database {ownerDatabaseSettings.Name} is shared between domains {ownerDomain} and {domain}.");
            }

            // Only exceptions from owner domains are counted, while the message subtracts them
            // from the count of all domains, skipped and non-owner ones included.
            if (failed > 0)
            {
                throw new Exception($"Failed to install database package for all domains. {domains.Count - failed} succeeded,  {failed} failed.");
            }
        }

        /// <summary>
        /// Dry run over every enabled domain. The baseline version is used only for
        /// ParseType.Upgrade, where it plays the role of the installed version.
        /// </summary>
        public void Parse(ParseType parseType, IPrmLogRepository prmLogRepository, string datebaseBaselineVersion)
        {
            var scripts = new ScriptFileRepository(_packagePath);
            foreach (var domain in DeployContext.EnvironmentDomains)
            {
                if (!_featureControl.HasFeature(domain, Config.FeatureTrigger))
                {
                    continue;
                }
                Parse(parseType, scripts, domain, prmLogRepository, datebaseBaselineVersion);
            }
        }

        private void Parse(ParseType parseType, IScriptFileRepository scripts, IConfigurationDomain domain, IPrmLogRepository prmLogRepository, string databaseBaselineVersion)
        {
            // Same context as the install path, but no connection is opened, so the parsers only
            // read package files.
            var context = DatabaseInstallContext.Create(DeployContext, Config, scripts, domain, _packagePath, _databaseSettingsRepository);

            if (parseType == ParseType.NewInstall)
            {
                ParsePrm(context, context.NewInstallationScript, PrmLogFunction.Version, prmLogRepository);
            }
            else
            {
                // These Version objects are built only to validate both strings before any
                // parsing. For example, "4.2" passes, while "4.x" throws FormatException and stops
                // Parse.
                new Version(databaseBaselineVersion);
                new Version(Config.DatabaseTargetLevel);

                // matchingState carries state between MatchUpdateScript calls, so it is created
                // fresh for each pass and fed scripts in the sorted order from GetUpgradeScripts.
                var matchingState = new ClassicVersion.MatchingState();
                foreach (var script in GetUpgradeScripts(context))
                {
                    if (ClassicVersion.MatchUpdateScript(Config.DatabaseTargetLevel, databaseBaselineVersion, script.Version, matchingState))
                    {
                        // Each matched upgrade prm starts from the default script directory,
                        // whatever the previous prm left in CurrentDirectory.
                        context.CurrentDirectory = context.DefaultScriptDirectory;
                        ParsePrm(context, script.ScriptName, PrmLogFunction.Upgrade, prmLogRepository);
                    }
                }
            }

            // Only license add-ons are parsed here; data selection scripts are not part of Parse.
            if (context.License != null)
            {
                ParseLicenseAddOns(context, prmLogRepository);
            }

            // RunDirect is parsed for every enabled domain, with or without a license.
            ParseRunDirect(context);
        }

        private void ParseRunDirect(DatabaseInstallContext context)
        {
            // Every file directly inside RunDirect is treated as one SQL script, taken in the
            // order Directory.GetFiles returns them.
            var runDirectFolder = Path.Combine(_packagePath, "RunDirect");
            if (!Directory.Exists(runDirectFolder))
            {
                return; // RunDirect is optional
            }

            var files = Directory.GetFiles(runDirectFolder);
            foreach (var file in files)
            {
                ParseScript(context, new SqlScriptCommand(file));
            }
        }

        private void ParsePrm(DatabaseInstallContext context, string prmName, PrmLogFunction function, IPrmLogRepository prmLogRepository)
        {
            // The prm is resolved through the context, and each script command the PrmParser
            // yields for it is parsed in turn.
            var prmPath = context.GetFilePath(prmName);
            var parser = new PrmParser(context, prmLogRepository);
            foreach (var script in parser.Parse(prmPath))
            {
                ParseScript(context, script);
            }
        }

        private void ParseScript(DatabaseInstallContext context, SqlScriptCommand script)
        {
            var scriptParser = new SqlScriptParser(context);
            // The loop body is empty because walking every statement to the end is what drives the
            // parser through the whole script, so any parse error is raised here.
            foreach (var statement in scriptParser.Parse(script))
            {
                // nothing
            }
        }


        /// <summary>
        /// Mirrors InstallLicenseAddOns without executing. Unlike it, no temporaltables tasks are
        /// removed, and neither the run-once log nor the file cache is consulted.
        /// </summary>
        private void ParseLicenseAddOns(DatabaseInstallContext context, IPrmLogRepository prmLogRepository)
        {
            // License section name is the upper-cased subsystem plus "_SQL", for example subsystem
            // "ifo" reads section "IFO_SQL".
            var prmSection = context.SubSystem.ToUpper() + "_SQL";
            var tasks = context.License.GetSectionLines(prmSection).ToList();
            DeployContext.Log.ReportInformation(string.Format("Installing license {0} for sub system {1} with {2} tasks", context.License.LicenseKey, context.SubSystem, tasks.Count));

            // here we can select database used for the data
            if (context.License.Read(context.SubSystem.ToUpper(), "DATAURVAL", "") == "JA")
            {
                // The DATAURVAL flag is read from the subsystem's own section. It is set before
                // any task so that every later script parse sees DataSelection as 1.
                context.DataSelection = 1;
                DeployContext.Log.ReportInformation("Set data selection for scripts for sub system " + context.SubSystem);
            }

            // Three passes give the order RunFirst_, then unprefixed, then RunLast_, keeping
            // section order within each group. For example, lines "A.sql", "RunLast_B",
            // "RunFirst_C" are handled as C, A, B.
            foreach (var t in tasks.Where(l => l.StartsWith("RunFirst_"))) ParseLicenseTask(context, new LicenseSqlTask(t), prmLogRepository);
            foreach (var t in tasks.Where(l => !l.StartsWith("RunFirst_") && !l.StartsWith("RunLast_"))) ParseLicenseTask(context, new LicenseSqlTask(t), prmLogRepository);
            foreach (var t in tasks.Where(l => l.StartsWith("RunLast_"))) ParseLicenseTask(context, new LicenseSqlTask(t), prmLogRepository);
        }

        private void ParseLicenseTask(DatabaseInstallContext context, LicenseSqlTask task, IPrmLogRepository prmLogRepository)
        {
            // A task whose FromVersion is greater than the package level is skipped; the
            // comparison uses ClassicVersion.IsGreater, not System.Version.
            if (!string.IsNullOrEmpty(task.FromVersion) && ClassicVersion.IsGreater(task.FromVersion, context.PackageInformation.Level))
            {
                return;
            }

            context.CurrentDirectory = context.DefaultScriptDirectory;

            // A SQL script task is one file parsed directly; any other task is treated as a prm
            // and parsed with its scripts.
            if (task.IsSqlScript)
            {
                var path = context.GetFilePath(task.Script);
                ParseScript(context, new SqlScriptCommand(path));
            }
            else ParsePrm(context, task.Script, task.RunOnce ? PrmLogFunction.FixOnce : PrmLogFunction.Fix, prmLogRepository);
        }



        private void Install(IScriptFileRepository scripts, IConfigurationDomain domain, DatabaseSourceAndAdminCredentials databaseSourceAndAdminCredentials)
        {
            // The database is created first. A true result means a new database was made, which
            // selects a full install below instead of an upgrade.
            var newDatabaseCreated = CreateDatabase(domain, databaseSourceAndAdminCredentials);
            var context = DatabaseInstallContext.Create(DeployContext, Config, scripts, domain, _packagePath, _databaseSettingsRepository);
            // Every step below shares this open connection. The using closes it on the early
            // returns too.
            using (context.OpenConnection())
            {
                // TSS settings are written only for classic databases on the production path, and
                // before any script runs.
                if (context.IsClassic && _databaseRepository == null)
                {
                    WriteTssDatabaseSettings(context);
                }

                if (context.License != null)
                {
                    // empty is true when the subsystem is KIR in any case, and kid is true when
                    // the KIR section of the license has KID set to "JA".
                    var empty = context.SubSystem.Equals("KIR", StringComparison.InvariantCultureIgnoreCase);
                    var kid = context.License.Read("KIR", "KID","") == "JA";
                    // With both set, this domain gets no installation, upgrade, add-on, data
                    // selection or RunDirect scripts, and the completion message at the end is not
                    // logged.
                    if (empty && kid)
                    {
                        context.NewInstallationScript = "ki0fkid.prm";
                        DeployContext.Log.ReportInformation("Empty KIR database created for KID for domain " + domain.DomainId);

                        // here we cannot create any realations from a log table that isn't there, do nothink.
                        return;
                    }
                }


                if (newDatabaseCreated)
                {
                    InstallNewDatabase(context);
                }
                else
                {
                    // For an existing database, the start version is read from the prm log.
                    // Without it no upgrade script can be matched, so a blank value aborts this
                    // domain.
                    var log = new PrmLogRepository(context);
                    var currentVersion = log.CurrentVersion;
                    if (string.IsNullOrWhiteSpace(currentVersion))
                    {
                        throw new Exception("Failed to update database, couldn't get current version from " + context.ProductVersionTable);
                    }

                    // False means the database is newer than the target. License add-ons, data
                    // selection and RunDirect are then all skipped.
                    var cont = UpdateExistingDatabase(context, currentVersion);
                    if (cont == false)
                    {
                        DeployContext.Log.ReportInformation("Database deploy completed for domain " + domain.DomainId + ". Skipped LicenseAddOns and DataSelection.");
                        return;
                    }
                }

                // Add-ons run before data selection, and both only when the package has a license.
                if (context.License != null)
                {
                    InstallLicenseAddOns(context, context.License, domain.DomainId);
                    InstallDataSelection(context, context.License, domain.DomainId);
                }

                // RunDirect runs last, for every domain that reaches this point.
                InstallRunDirect(context);
            }

            DeployContext.Log.ReportInformation("Database deploy completed for domain " + domain.DomainId);
        }

        private void InstallRunDirect(DatabaseInstallContext context)
        {
            var runDirectFolder = Path.Combine(_packagePath, "RunDirect");
            if (!Directory.Exists(runDirectFolder)) return;
            DeployContext.Log.ReportInformation("Installing RunDirect scripts");

            var files = Directory.GetFiles(runDirectFolder);
            foreach (var file in files)
            {
                // Each RunDirect file runs through InstallScript in its own transaction.
                InstallScript(context, new SqlScriptCommand(file));
            }
        }

        private void WriteTssDatabaseSettings(DatabaseInstallContext context)
        {
            var action = new TssDatabaseSettingsAction(Config.DatabaseIdentifier, context);
            // These defaults are used when the admin credentials read with true lack a user name
            // or password. Each value is replaced on its own, so a configured name can pair with
            // the default password.
            string currentTssAdmin = "SysUser";
            string currentTssPass = "<tss-admin-password>";
            var credentials = context.DeployContext.EnvironmentConfigRepository.GetAdminCredentials(true);
            if (!string.IsNullOrEmpty(credentials.AdminUsername))
            {
                currentTssAdmin = credentials.AdminUsername;
            }

            if (!string.IsNullOrEmpty(credentials.AdminPassword))
            {
                currentTssPass = credentials.AdminPassword;
            }

            // InstallationUserInTss picks whether the installation or the application
            // configuration is written as the data source. The installation user and password are
            // always passed alongside.
            var dataSourceConfig = Config.InstallationUserInTss ? context.SettingsRepository.GetInstallationDatabaseConfiguration() : context.SettingsRepository.GetApplicationDatabaseConfiguration();
            var installationDataSourceConfig = context.SettingsRepository.GetInstallationDatabaseConfiguration();
            var installUser = installationDataSourceConfig.UserId;
            var installUserPass = installationDataSourceConfig.UserPassword;

            action.WriteSettings(dataSourceConfig, currentTssAdmin, currentTssPass, installUser, installUserPass);
        }

        private void InstallNewDatabase(DatabaseInstallContext context)
        {
            // With no installation script, the new database is left as created and no Version task
            // is logged.
            if (string.IsNullOrEmpty(context.NewInstallationScript))
            {
                return; // Nothing to install
            }

            // PackageInformation is required here, and license tasks with a FromVersion later
            // compare against its level.
            if (context.PackageInformation == null)
            {
                throw new DeployConfigException("Package information is missing");
            }

            DeployContext.Log.ReportInformation("Installing new " + context.Configuration.Name + " database. Version: " + Config.DatabaseTargetLevel
                     + " Script: " + context.NewInstallationScript + " SubSystem: " + context.SubSystem);
            DeployContext.Log.ReportDebug("PackageInformation:");
            DeployContext.Log.ReportDebug(" <public_version>" + context.PackageInformation.PublicVersion + "</public_version>");
            DeployContext.Log.ReportDebug(" <level>" + context.PackageInformation.Level + "</level>");
            // The full install is logged under PrmLogFunction.Version, and InstallPrm records the
            // target level as the task name rather than the prm name.
            InstallPrm(context, context.NewInstallationScript, PrmLogFunction.Version);
        }

        /// <summary>
        /// Update existing database
        /// </summary>
        /// <returns>Returns true if database should be updated with license and data selection.</returns>
        private bool UpdateExistingDatabase(DatabaseInstallContext context, string currentVersion)
        {
            var log = new PrmLogRepository(context);
            // Version compares component by component. For example, current "4.9.0" against target
            // "4.10.0" gives -1 and an upgrade, where plain string order would say the opposite.
            var source = new Version(currentVersion);
            var target = new Version(Config.DatabaseTargetLevel);
            switch (source.CompareTo(target))
            {
                // An equal version runs no scripts but still returns true, so license add-ons,
                // data selection and RunDirect run again.
                case 0: // Target equals source
                    DeployContext.Log.ReportInformation("Installed database " + context.Configuration.Name + " is already on target version " + Config.DatabaseTargetLevel);
                    break;
                case 1: // Use existing since it is newer
                    DeployContext.Log.ReportInformation("Installed database " + context.Configuration.Name + " with version " + currentVersion + " is newer than target version " + Config.DatabaseTargetLevel + ". Doing nothing.");
                    return false;
                // Any result other than 0 or 1 shares the upgrade branch.
                case -1:
                default:
                    DeployContext.Log.ReportInformation("Updating database " + context.Configuration.Name + " from " + currentVersion + " to " + Config.DatabaseTargetLevel);
                    var matchingState = new ClassicVersion.MatchingState();
                    foreach (var script in GetUpgradeScripts(context))
                    {
                        // A matched script runs as an Upgrade prm, which logs its prm name. The
                        // script's version is then logged as both Upgrade and Version, so the log
                        // shows the level reached after each step.
                        if (ClassicVersion.MatchUpdateScript(Config.DatabaseTargetLevel, currentVersion, script.Version, matchingState))
                        {
                            context.CurrentDirectory = context.DefaultScriptDirectory;
                            InstallPrm(context, script.ScriptName, PrmLogFunction.Upgrade);
                            log.AddTask(script.Version, PrmLogFunction.Upgrade);
                            log.AddTask(script.Version, PrmLogFunction.Version);
                        }
                        else if (script.Version == matchingState.RebaseVersion.ToString())
                        {
                            // A script that does not match but equals the rebase version kept in
                            // matchingState is not run. Instead, the log gets a Rebase entry plus
                            // Upgrade and Version entries for that version, which moves the
                            // recorded level without running SQL.
                            var message = "Rebasing database from " + currentVersion + " to " + matchingState.RebaseVersion.ToString();
                            DeployContext.Log.ReportNotice(message, "Script " + script.ScriptName + " is not installed");
                            log.AddTask(message, PrmLogFunction.Rebase);
                            log.AddTask(matchingState.RebaseVersion.ToString(), PrmLogFunction.Upgrade);
                            log.AddTask(matchingState.RebaseVersion.ToString(), PrmLogFunction.Version);
                        }
                    }
                    break;
            }

            return true;
        }

        private void InstallLicenseAddOns(DatabaseInstallContext context, ILicenseFile license, string domain)
        {
            var prmSection = context.SubSystem.ToUpper() + "_SQL";
            var tasks = license.GetSectionLines(prmSection).ToList();
            // With SkipTemporalTables, any task line containing "temporaltables" in any case is
            // dropped before counting, for example "RunLast_TemporalTables.sql".
            if (context.SkipTemporalTables)
            {
                tasks.RemoveAll(t => t.ToLower().Contains("temporaltables"));
            }

            DeployContext.Log.ReportInformation($"Installing {domain} license {license.LicenseKey} for sub system {context.SubSystem} with {tasks.Count} tasks");

            // here we can select database used for the data
            if (license.Read(context.SubSystem.ToUpper(),"DATAURVAL","") == "JA")
            {
                // The flag is set before any task runs, so every license and data selection script
                // installed afterwards sees DataSelection as 1.
                context.DataSelection = 1;
                DeployContext.Log.ReportInformation("Set data selection for scripts for sub system " + context.SubSystem);
            }

            // Same RunFirst_, unprefixed, RunLast_ ordering as in ParseLicenseAddOns.
            foreach (var t in tasks.Where(l => l.StartsWith("RunFirst_"))) InstallLicenseTask(context, new LicenseSqlTask(t), domain);
            foreach (var t in tasks.Where(l => !l.StartsWith("RunFirst_") && !l.StartsWith("RunLast_"))) InstallLicenseTask(context, new LicenseSqlTask(t), domain);
            foreach (var t in tasks.Where(l => l.StartsWith("RunLast_"))) InstallLicenseTask(context, new LicenseSqlTask(t), domain);

            // The file cache, when one is configured, is saved once after all tasks have run.
            DeployContext.EnvironmentConfigRepository.FileCache?.Save();
        }

        private void InstallDataSelection(DatabaseInstallContext context, ILicenseFile license, string domain)
        {
            // Only the IFO and BOU subsystems have data selection, and any other subsystem
            // installs nothing here.
            if (context.SubSystem.Equals("IFO", StringComparison.InvariantCultureIgnoreCase))
            {
                var extention = new DatabaseInstallerExtentionFc();
                // For IFO, each prm from the extension runs and is logged as FixRecept. An empty
                // list returns before the log message.
                var prms = extention.GetDataSelectionPrms(context, license);
                if (prms.Count == 0)
                {
                    return; // no data selection
                }

                DeployContext.Log.ReportInformation($"Installing {domain} data selection scripts for sub system {context.SubSystem}");
                context.CurrentDirectory = context.DefaultScriptDirectory;
                prms.ForEach((prm) => InstallPrm(context, prm, PrmLogFunction.FixRecept));
            }
            else if (context.SubSystem.Equals("BOU", StringComparison.InvariantCultureIgnoreCase))
            {
                var extension = new DatabaseInstallerExtentionEdu();
                var scripts = extension.GetDataselectionScripts(context, license).ToList();
                var current = "";
                try
                {
                    DeployContext.Log.ReportInformation("Installing data selection scripts for sub system " + context.SubSystem);
                    foreach (var script in scripts)
                    {
                        current = script;
                        // For BOU, each name is a plain SQL file under the package root, the
                        // default script directory and a Dataurval folder.
                        var path = new SqlScriptCommand(Path.Combine(context.PackageRootPath, context.DefaultScriptDirectory, "Dataurval", script));
                        InstallScript(context, path);
                    }
                }
                catch (Exception e)
                {
                    // current names the script that was running, so the message identifies the
                    // failing file.
                    throw new Exception("Failed to install script: " + current + " " + e.Message, e.InnerException);
                }
            }
        }

        private void InstallLicenseTask(DatabaseInstallContext context, LicenseSqlTask task, string domain)
        {
            var prmLogRepository = new PrmLogRepository(context);
            // The FixOnce entries already in the prm log are read again for every task, so a
            // run-once prm logged earlier in this same pass is seen.
            var tasks = prmLogRepository.GetTasks(PrmLogFunction.FixOnce);
            // A run-once task whose script is already in the FixOnce log is skipped, so it runs
            // once per database across deploys.
            if (task.RunOnce && tasks.Contains(task.Script))
            {
                return; // task already installed
            }

            // Same FromVersion rule as ParseLicenseTask: a task for a level above the package
            // level is skipped.
            if (!string.IsNullOrEmpty(task.FromVersion) && ClassicVersion.IsGreater(task.FromVersion, context.PackageInformation.Level))
            {
                return;
            }

            context.CurrentDirectory = context.DefaultScriptDirectory;

            if (task.IsSqlScript)
            {
                var path = context.GetFilePath(task.Script);

                // check whether script exist in the file cache.
                string securityDomain = string.Empty;
                if (DeployContext.EnvironmentConfigRepository.FileCache != null)
                {
                    var reader = DeployContext.ConfigurationManager.GetReader(domain);
                    if (reader.ContainsKey("PCC.Ciceron.SecurityDomain"))
                    {
                        // The cache key is built only when a file cache exists and the domain
                        // config has PCC.Ciceron.SecurityDomain. For example, "SEC" with "a.sql"
                        // gives "SEC\a.sql".
                        securityDomain = Path.Combine(reader.ReadString("PCC.Ciceron.SecurityDomain"), task.Script);
                    }
                }

                // Only repeatable tasks are skipped on a cache hit. Run-once SQL scripts that
                // passed the log check always execute.
                if (!task.RunOnce && DeployContext.EnvironmentConfigRepository.FileCache != null && DeployContext.EnvironmentConfigRepository.FileCache.Exist(securityDomain, path))
                {
                    // do skip the execution
                }
                else
                {
                    InstallScript(context, new SqlScriptCommand(path));
                    if (task.RunOnce)
                    {
                        prmLogRepository.AddTask(task.Script, PrmLogFunction.FixOnce);
                    }
                }
            }
            else InstallPrm(context, task.Script, task.RunOnce ? PrmLogFunction.FixOnce : PrmLogFunction.Fix);
        }

        private void InstallPrm(DatabaseInstallContext context, string prmName, PrmLogFunction function)
        {
            // <prm src="BASE\PR85440\pr85440a1.prm,BASE\PR85440\pr85440a.prm" fix_id="PR92710"/>
            var prms = prmName.Split(',');
            // prmName may list a new name and an old fallback name separated by a comma, as in the
            // sample above, and the first name is tried first.
            var newPrm = prms[0];

            string prmPath;
            try
            {
                prmPath = context.GetFilePath(newPrm);
            }
            catch (Exception e)
            {
                // The fallback applies only when exactly two names are given, and a failure to
                // find the fallback propagates as is. Any other count is wrapped with the original
                // lookup error.
                if (prms.Length == 2)
                {
                    DeployContext.Log.ReportDebug("File " + newPrm + " not found, fallback to old name " + prms[1]);
                    newPrm = prms[1];
                    prmPath = context.GetFilePath(newPrm);
                }
                else
                {
                    throw new Exception("File not found in database package: " + prmName, e);
                }
            }

            // Each script yielded by the prm runs through InstallScript in its own transaction, so
            // scripts committed before a later failure stay in the database.
            var parser = new PrmParser(context, new PrmLogRepository(context));
            DeployContext.Log.ReportDebug("Installing prm: " + prmPath);
            try
            {
                foreach (var script in parser.Parse(prmPath))
                {
                    InstallScript(context, script);
                }
            }
            catch (ParseException pe)
            {
                // Parse errors are reported with their source file and row, and any other failure
                // is prefixed with the prm path.
                throw new Exception(string.Format("Failed to install script. {0} {1} row: {2}", pe.Message, pe.SourceFile, pe.SourceLine), pe.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception("Failed to install script: " + prmPath + " " + e.Message, e.InnerException);
            }

            // The logged task name is the prm actually used, the fallback name included. For
            // Version it is the target level instead, and a missing target level throws after the
            // scripts have already run.
            var taskName = newPrm;
            if (function == PrmLogFunction.Version)
            {
                if (Config?.DatabaseTargetLevel == null)
                {
                    throw new DeployConfigException("Cannot get target database version for '" + context.DatabaseIdentifier + "' in installation.config");
                }
                taskName = Config.DatabaseTargetLevel;
            }
            // The task is logged only after every script succeeded, so a failed prm leaves no
            // entry for this function.
            var log = new PrmLogRepository(context);
            log.AddTask(taskName, function);
        }

        private void InstallScript(DatabaseInstallContext context, SqlScriptCommand script)
        {
            var scriptParser = new SqlScriptParser(context);
            // All statements of one script commit together at the end, and any exception thrown
            // out of the loop leaves Commit unreached.
            using (var transaction = context.Connection.BeginTransaction())
            {
                foreach (var statement in scriptParser.Parse(script))
                {
                    try
                    {
                        context.Database.ExecuteNonQuery(transaction, CommandType.Text, statement, 1200);
                        // A null connection on the transaction after a statement means the
                        // transaction ended during the script. The ParseException is caught by the
                        // general handler below and rethrown with the script path.
                        if (transaction.DbTransaction.Connection == null)
                        {
                            throw new ParseException("Script caused pre-empty end of transaction", script.ScriptPath, 0);
                        }
                    }
                    catch (SqlException exc) when (IgnoreError(exc.Message, script.ScriptPath))
                    {
                        // Script can be installed multiple times, lets ignore some errors
                    }
                    catch (SqlException exc)
                    {
                        // With a non-default ErrorSeverity, the failed statement is logged at
                        // debug level and the script goes on and still commits. With the default
                        // severity, it is logged as an error and the exception ends the script.
                        var log = "Failed to execute SQL (" + script.ScriptPath + "): " + exc.Message;

                        if (script.ErrorSeverity != SqlScriptCommand.SeverityType.Abort)
                        {
                            DeployContext.Log.ReportDebug("Ignore: " + log, statement);
                        }
                        else
                        {
                            DeployContext.Log.ReportError(log, statement);
                        }

                        if (script.ErrorSeverity == SqlScriptCommand.SeverityType.Abort)
                            throw new Exception(log, exc);
                    }
                    catch (Exception exc)
                    {
                        var log = "Failed to execute SQL (" + script.ScriptPath + "): " + exc.Message;
                        DeployContext.Log.ReportError(log, statement);
                        throw new Exception(log, exc);
                    }
                }

                transaction.Commit();
                DeployContext.Log.ReportDebug("Installed " + script.ScriptPath);
            }
        }

        private static bool IgnoreError(string message, string script)
        {
            // Each pattern is a case-insensitive regex where ".*" spans the object name. For
            // example, "Cannot drop the view 'V1', because it does not exist or you do not have
            // permission." matches, so repeated drops of missing objects are ignored.
            var pattern = new[] { "Must specify the table name and index name for the DROP INDEX statement.",
                "Cannot drop the table.*because it does not exist or you do not have permission.",
                "Cannot drop the view.*because it does not exist or you do not have permission.",
                "Cannot drop the index.*because it does not exist or you do not have permission.",
                "Cannot drop the procedure.*because it does not exist or you do not have permission.",
                "Cannot drop the function.*because it does not exist or you do not have permission.",
                "Cannot drop the trigger.*because it does not exist or you do not have permission.",
            };
            return pattern.Any(p => Regex.Match(message, p, RegexOptions.IgnoreCase).Success);
        }

        private IEnumerable<DatabaseUpgradeScript> GetUpgradeScripts(DatabaseInstallContext context)
        {
            // Files from the license country and the default script directory that match the
            // subsystem's name pattern each become one DatabaseUpgradeScript built from the match.
            var pattern = DatabaseUpgradeScript.GetScriptNamePattern(context.SubSystem);
            var result = new List<DatabaseUpgradeScript>();
            foreach (var file in context.Scripts.GetAllFiles(context.License.Country, context.DefaultScriptDirectory))
            {
                var match = pattern.Match(file);
                if (match.Success)
                {
                    result.Add(new DatabaseUpgradeScript(match));
                }
            }
            // Sorting uses DatabaseUpgradeScript's own ordering, so MatchUpdateScript and its
            // shared state see the scripts in sequence.
            result.Sort();
            return result;
        }

        private bool CreateDatabase(IConfigurationDomain domain, DatabaseSourceAndAdminCredentials databaseSourceAndAdminCredentials)
        {
            var envConfigVarRep = DeployContext.EnvironmentConfigRepository;
            var databaseSourceKey = "DATABASE_DATASOURCE";
            var createDbUsername = "CREATE_DB_USER";
            var createDbPassword = "CREATE_DB_PASSWD";
            if (!string.IsNullOrEmpty(Config.DatabaseFamily))
            {
                // A family suffixes all three variable names. For example, family "F2" reads
                // DATABASE_DATASOURCE_F2, CREATE_DB_USER_F2 and CREATE_DB_PASSWD_F2.
                databaseSourceKey += "_" + Config.DatabaseFamily;
                createDbUsername += "_" + Config.DatabaseFamily;
                createDbPassword += "_" + Config.DatabaseFamily;
            }

            // Each field falls back on its own: a non-blank domain credential wins, otherwise the
            // environment variable is used. The password variable is decrypted first when it
            // decrypts.
            var qs = new QueryString
            {
                [SqlSourceKey] = FallbackWhenNullOrEmpty(databaseSourceAndAdminCredentials?.SqlSource, envConfigVarRep.GetVariable(databaseSourceKey)),
                [SqlUsernameKey] = FallbackWhenNullOrEmpty(databaseSourceAndAdminCredentials?.SqlUsername, envConfigVarRep.GetVariable(createDbUsername)),
                [SqlPasswordKey] = FallbackWhenNullOrEmpty(databaseSourceAndAdminCredentials?.SqlPassword, DecryptIfEncrypted(envConfigVarRep.GetVariable(createDbPassword)))
            };
            var installTableOwner = string.Empty;
            if (!DatabaseInstallContext.IsClassicIdentifier(Config.DatabaseIdentifier))
            {
                // Non-classic databases get HWE as the installation table owner, and classic ones
                // get an empty owner.
                installTableOwner = "HWE";
            }

            // Owner precedence: installation table owner from the settings repository, then
            // Config.DatabaseSchema, then dbo. For classic databases the schema is prefixed, so
            // domain "D1" without a security domain and schema "APP" gives "D1_APP".
            var newOwner = "dbo";
            if (_databaseSettingsRepository != null && !string.IsNullOrEmpty(_databaseSettingsRepository.GetInstallationDatabaseConfiguration().TableOwner))
            {
                newOwner = _databaseSettingsRepository.GetInstallationDatabaseConfiguration().TableOwner;
            }
            else if (!string.IsNullOrEmpty(Config.DatabaseSchema))
            {
                if (DatabaseInstallContext.IsClassicIdentifier(Config.DatabaseIdentifier))
                    newOwner = GetTssDomain(domain.DomainId) + "_" + Config.DatabaseSchema;
                else
                    newOwner = Config.DatabaseSchema;
            }

            if (_databaseRepository == null && _databaseSettingsRepository == null)
            {
                // Production path. The returned flag tells Install whether a new database was
                // created.
                return CreateDatabaseAction.Create(Config.DatabaseIdentifier, qs, domain.DomainId, installTableOwner).CreateDatabase(null, Config.DatabaseInstallationUserRoles, Config.DatabaseApplicationUserRoles, newOwner, Config.ReadCommittedSnapshot);
            }

            // this is used when Welfare is installed in a localdb and EntityFramework is used to create a database
            var createDatabaseAction = new CreateDatabaseAction(_databaseRepository, _databaseSettingsRepository);
            return createDatabaseAction.CreateDatabase(null, Config.DatabaseInstallationUserRoles, Config.DatabaseApplicationUserRoles, newOwner, Config.ReadCommittedSnapshot);
        }

        private string DecryptIfEncrypted(string value)
        {
            // A null value passes through. A value that does not decrypt is returned unchanged, so
            // plain-text variables still work.
            if (value != null)
            {
                var cipher = new PRIVITIA.Welfare.Common.Security.TitanCryptString();
                if (cipher.Decrypt(value))
                {
                    value = cipher.ToString();
                }
            }

            return value;
        }

        private string FallbackWhenNullOrEmpty(string firstChoice, string secondChoice)
        {
            // A whitespace-only first choice counts as missing, and the second choice is returned
            // as is, even when null or blank.
            if (!string.IsNullOrWhiteSpace(firstChoice))
            {
                return firstChoice;
            }

            return secondChoice;
        }

        private string GetTssDomain(string domain)
        {
            var configurationReader = DeployContext.ConfigurationManager.GetDomainReader(domain);
            // The domain's PCC.Ciceron.SecurityDomain is used when present and non-blank, and
            // otherwise the domain id itself prefixes the schema.
            if (configurationReader.TryGetString("PCC.Ciceron.SecurityDomain", out var tssDomain) && !string.IsNullOrWhiteSpace(tssDomain))
            {
                return tssDomain;
            }
            return domain;
        }
    }
}
