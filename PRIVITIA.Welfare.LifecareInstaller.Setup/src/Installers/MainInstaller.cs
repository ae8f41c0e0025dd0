/*
 * Drives a server installation run by choosing which sub-systems apply to this server and handing
 * them to one shared SystemInstallerHandler. Each public action (Install, Rollback, Uninstall,
 * ActivateFeatures) first calls Init. Init validates the license keys and licenses, then records
 * the parameters and sets the meta service address. It then sets a flag per sub-system from the
 * installation parameters and each domain's license country, and rebuilds the handler list from
 * those flags. Install, Rollback and ActivateFeatures then report counts through the start
 * callback, and each action logs a summary and delegates to the handler. Install also saves the
 * manifest and the last successful level, and each action calls DeleteInstallTempFolder to clear
 * the temporary folder.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIVITIA.Welfare.Common.Configuration;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    /// <summary>
    /// MainInstaller is the first entry point to the SetupInstaller and evaluates
    /// what systems within Lifecare which are to be installed, based on the
    /// provided InstallationParameters.
    /// </summary>
    public class MainInstaller : BaseInstaller, IInstaller
    {
        /// <summary>
        /// One handler instance is kept for the object's lifetime, and InitSystemHandlers clears
        /// and refills it on every Init, so its counts reflect only the latest action.
        /// </summary>
        private readonly SystemInstallerHandler _systemHandler;
        /// <summary>
        /// Server-side flags, set by InitSystemsToInstall by OR-ing across all domains and read by
        /// InitSystemHandlers to decide which installers to add.
        /// </summary>
        private bool _addTitan;
        private bool _addVelletec;
        private bool _addGem;
        private bool _addAsp;
        private bool _addKir;
        private bool _addKar;
        private bool _addFtb;
        private bool _addIfo;
        private bool _addBou;
        private bool _addVoo;
        private bool _addEcPlanning;
        /// <summary>
        /// Client flags, derived after the domain loop: each is true only when its server flag is
        /// set and ExistsArtifact finds the matching client package.
        /// </summary>
        private bool _addTitanClientFromManifest;
        private bool _addXFilesClientFromManifest;
        private bool _addVelletecClientFromManifest;
        private bool _addPccClientfromManifest;
        private bool _addKarClientfromManifest;
        private bool _addKirClientfromManifest;
        private bool _addBouClientfromManifest;
        private bool _addIfoClientfromManifest;
        private bool _addFtbClientfromManifest;
        private bool _addVooClientfromManifest;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainInstaller"/> class.
        /// </summary>
        /// <param name="installContext">The installation context.</param>
        public MainInstaller(InstallContext installContext) : base(installContext, true)
        { 
            // The handler shares the same context as this installer, so settings applied to
            // InstallContext during Init are visible to it.
            _systemHandler = new SystemInstallerHandler(installContext); 
        }

        /// <summary>
        /// Returns ServerRole.None as the default role.
        /// </summary>
        protected override ServerRole GetDefaultServerRole()
        {
            return ServerRole.None;
        }
        /// <summary>
        /// Installs this instance.
        /// </summary>
        public bool Install()
        {
            // Keep track of current directory as we are planning to change it later
            string currentDirectory = System.IO.Directory.GetCurrentDirectory();
            // The try/finally guarantees the temp folder is cleared and the working directory
            // restored even when Init or the handler throws.
            try
            {
                // Sometimes Directory.GetCurrentDirectory() returns System32 unexpectedly.
                // Forcefully set current directory to executing directory to avoid this.
                string location = Assembly.GetEntryAssembly()?.Location;
                // Path.GetDirectoryName returns null for a null path, so a missing entry assembly
                // simply leaves the current directory unchanged.
                location = Path.GetDirectoryName(location);
                if (location != null && System.IO.Directory.Exists(location))
                {
                    System.IO.Directory.SetCurrentDirectory(location);
                }

                // The target directory is created before Init so later steps can rely on it
                // existing.
                if (!System.IO.Directory.Exists(InstallContext.TargetDirectory))
                {
                    Directory.CreateDirectory(InstallContext.TargetDirectory);
                }

                Init(InstallationAction.Install);
                // Called after Init because the counts come from the handler list that
                // InitSystemHandlers has just rebuilt.
                UpdateStatus(_systemHandler.SystemCount, _systemHandler.InstallActionCount);
                LogBaseInformation(InstallationAction.Install);
                Log.TraceMsg(LogEventType.Start, "{0} Install", GetType());

                // Dependencies are checked before any system is installed, so a missing dependency
                // stops the run before the handler's Install is called.
                _systemHandler.VerifyDependencies();
                bool success = _systemHandler.Install();

                // Both saves run whether or not the handler reported success, but only if the
                // handler's Install returned rather than threw.
                SaveManifest();
                // Passing the result lets the level be recorded only for a successful run.
                SaveLastSuccessfullLevel(success);

                Log.TraceMsg(LogEventType.Stop, "{0} Install", GetType());
                return success;
            }
            finally
            {
                // Runs on success and on failure; a file that cannot be removed only leaves part
                // of the folder behind and does not throw here.
                DeleteInstallTempFolder();

                // Change current directory to our original value when finished
                System.IO.Directory.SetCurrentDirectory(currentDirectory);
            }
        }

        private void SaveManifest()
        {
            // The manifest directory is created first so the save has a place to write.
            var repo = new ManifestRepository();
            if (!Directory.Exists(InstallContext.InstallationDirectories.ManifestDirectory))
            {
                Directory.CreateDirectory(InstallContext.InstallationDirectories.ManifestDirectory);
            }
            // A manifest with no builds is not written, so an existing saved manifest is left as
            // it was.
            if (InstallContext.ManifestReader.GetManifest().Builds.Any())
            {
                repo.Save(InstallContext.InstallationDirectories.ManifestDirectory, InstallContext.ManifestReader.GetManifest());
            }
        }

        /// <summary>
        /// Rollback an installation.
        /// </summary>
        public void Rollback()
        {
            // On rollback Init swallows its own errors, so rollback proceeds with whatever flags
            // and handlers were set before a failure.
            Init(InstallationAction.Rollback);
            // Uses the rollback action count so the progress total matches the rollback work.
            UpdateStatus(_systemHandler.SystemCount, _systemHandler.RollbackActionCount);
            LogBaseInformation(InstallationAction.Rollback);
            Log.TraceMsg(LogEventType.Start, "{0} Rollback", GetType());

            _systemHandler.Rollback();
            // The temp folder is removed only if the handler's Rollback returns normally.
            DeleteInstallTempFolder();

            Log.TraceMsg(LogEventType.Stop, "{0} Rollback", GetType());
        }

        /// <summary>
        /// Uninstalls this instance.
        /// </summary>
        public void Uninstall()
        {
            // Uninstall runs Init like the other actions, but InitSystemsToInstall skips the
            // country-dependent systems for it.
            Init(InstallationAction.Uninstall);
            LogBaseInformation(InstallationAction.Uninstall);
            Log.TraceMsg(LogEventType.Start, "{0} Uninstall", GetType());

            _systemHandler.Uninstall();
            DeleteInstallTempFolder();

            Log.TraceMsg(LogEventType.Stop, "{0} Uninstall", GetType());
        }

        /// <summary>
        /// Activates the features.
        /// </summary>
        public void ActivateFeatures()
        {
            Init(InstallationAction.ActivateFeatures);
            // Feature activation reports its own action count to the start callback.
            UpdateStatus(_systemHandler.SystemCount, _systemHandler.ActivateFeaturesActionCount);
            LogBaseInformation(InstallationAction.ActivateFeatures);
            Log.TraceMsg(LogEventType.Start, "{0} ActivateFeatures", GetType()); 

            // Dependencies are verified here as in Install, before the handler activates anything.
            _systemHandler.VerifyDependencies();
            _systemHandler.ActivateFeatures();
            DeleteInstallTempFolder();

            Log.TraceMsg(LogEventType.Stop, "{0} ActivateFeatures", GetType());
        }

        /// <summary>
        /// Setup the internal state of the installer to match the current installation parameters.
        /// </summary>
        private void Init(InstallationAction action)
        {
            // The steps depend on their order: the key format is checked before the license cache
            // is filled, and licenses are read from the context before the systems are chosen. The
            // handler list is built last from the flags that InitSystemsToInstall sets.
            try
            {
                ValidateLicenseKeys();
                InstallContext.FillLicenseCache();
                ValidateLicenses();
                InitContextParameters(action);
                InitConfigurationManager();
                InitSystemsToInstall(action);
                InitSystemHandlers();
            }
            catch (Exception ex)
            {
                // Do not throw on rollback (logging is done in aggregator)
                if (!action.Equals(InstallationAction.Rollback))
                {
                    // The original exception is logged and wrapped, so callers see a single
                    // initialization failure with the cause kept as the inner exception.
                    Log.TraceMsg(LogEventType.Error, ex, "Unable to initialize installer: {0}", ex.Message);
                    // For Rollback no exception leaves this method, so a partial Init does not
                    // stop the rollback.
                    throw new Exception("failed to initialize Lifecare server installation due to: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Setup the systems handlers to execute.
        /// </summary>
        private void InitSystemHandlers()
        {
            Log.TraceMsg(LogEventType.Information, "Initializing system handlers");
            // Clearing first keeps handlers from an earlier Init on this instance from being added
            // twice.
            _systemHandler.Clear();

            // PreInstaller is added first and PostInstaller last. Everything between them is added
            // only when its flag is set, apart from MigrateInstaller and ManifestInstaller, which
            // are always added.
            _systemHandler.Add(new PreInstaller(ModifyInstallContext("WE.Platform.PreInstaller.zip")));

            // MigrateInstaller is added for every action, regardless of the selected systems.
            _systemHandler.Add(new MigrateInstaller(InstallContext));
            if (_addVelletec)
            {
                // BootstrapInstaller is tied to the Velletec flag and is added ahead of the Titan
                // installers.
                _systemHandler.Add(new BootstrapInstaller(InstallContext));
            }

            if (_addTitan)
            {
                _systemHandler.Add(new TitanInstaller(ModifyInstallContext("WE.Platform.Titan.Server.zip")));
            }

            if (_addTitanClientFromManifest)
            {
                _systemHandler.Add(new ClientInstaller(ModifyInstallContext("WE.Platform.Titan.Client.zip"), "Titan"));
            }

            if (_addGem)
            {
                // The Gem flag adds both an XFiles server installer and, further down, a PCC
                // server installer.
                _systemHandler.Add(new XFilesInstaller(ModifyInstallContext("WE.Common.XFiles.Server.zip")));
            }

            if (_addXFilesClientFromManifest)
            {
                _systemHandler.Add(new ClientInstaller(ModifyInstallContext("WE.Common.XFiles.Client.zip"), "XFiles"));
            }

            if (_addGem)
            {
                _systemHandler.Add(new PccInstaller(ModifyInstallContext("WE.Common.PCC.Server.zip")));
            }

            if (_addPccClientfromManifest)
            {
                _systemHandler.Add(new ClientInstaller(ModifyInstallContext("WE.Common.PCC.Client.zip"), "PCC"));
            }

            if (_addVelletec)
            {
                // The Velletec server and client installers are given the Titan server and client
                // packages.
                _systemHandler.Add(new VelletecInstaller(ModifyInstallContext("WE.Platform.Titan.Server.zip")));
            }

            if (_addVelletecClientFromManifest)
            {
                _systemHandler.Add(new ClientInstaller(ModifyInstallContext("WE.Platform.Titan.Client.zip"), "Velletec"));
            }

            if (_addAsp)
            {
                _systemHandler.Add(new AspInstaller(InstallContext));
            }
            // ManifestInstaller is always added, after the platform and common systems and before
            // the country-specific ones.
            _systemHandler.Add(new ManifestInstaller(InstallContext));

            if (_addKar)
            {
                _systemHandler.Add(new KarInstaller(ModifyInstallContext("WE.Common.Population.Fi.Server.zip")));
            }

            if (_addKarClientfromManifest)
            {
                _systemHandler.Add(new ClientInstaller(ModifyInstallContext("WE.Common.Population.Fi.Client.zip"), "KAR"));
            }

            if (_addKir)
            {
                _systemHandler.Add(new KirInstaller(ModifyInstallContext("WE.Common.Population.Se.Server.zip")));
            }

            if (_addKirClientfromManifest)
            {
                _systemHandler.Add(new ClientInstaller(ModifyInstallContext("WE.Common.Population.Se.Client.zip"), "KIR"));
            }

            if (_addBou)
            {
                _systemHandler.Add(new BouInstaller(ModifyInstallContext("PRIVITIA.Welfare.Classic.BOU.Server.Package.zip")));
            }

            if (_addBouClientfromManifest)
            {
                _systemHandler.Add(new ClientInstaller(ModifyInstallContext("PRIVITIA.Welfare.Classic.BOU.Client.Package.zip"), "BOU"));
            }

            if (_addFtb)
            {
                // The package is chosen by the context's country, not the per-domain country: when
                // IsCountry("se") is true the Se package is used, and in all other cases the Fi
                // one.
                _systemHandler.Add(new FtbInstaller(ModifyInstallContext(InstallContext.IsCountry("se") ? "WE.Common.Ftb.Se.Server.zip" : "WE.Common.Ftb.Fi.Server.zip")));
            }

            if (_addFtbClientfromManifest)
            {
                // The client name follows the same country test, giving "FTBSe" for se and "FTB"
                // otherwise.
                _systemHandler.Add(new ClientInstaller(ModifyInstallContext(InstallContext.IsCountry("se") ? "WE.Common.Ftb.Se.Client.zip": "WE.Common.Ftb.Fi.Client.zip"), InstallContext.IsCountry("se") ? "FTBSe": "FTB"));
            }


            if (_addIfo)
            {
                _systemHandler.Add(new IfoInstaller(ModifyInstallContext(InstallContext.IsCountry("se") ? "WE.FamilyCare.Se.Server.zip" : "WE.FamilyCare.Fi.Server.zip") ));
            }

            if (_addIfoClientfromManifest)
            {
                // The same se-or-otherwise choice picks both the IFO client package and its name,
                // "IFOSe" or "IFO".
                _systemHandler.Add(new ClientInstaller(ModifyInstallContext(InstallContext.IsCountry("se") ? "WE.FamilyCare.Se.Client.zip" : "WE.FamilyCare.Fi.Client.zip"), InstallContext.IsCountry("se") ? "IFOSe" : "IFO"));
            }

            if (_addVoo)
            {
                _systemHandler.Add(new VooInstaller(ModifyInstallContext("WE.ElderlyCare.Server.zip")));
            }

            if (_addVooClientfromManifest)
            {
                _systemHandler.Add(new ClientInstaller(ModifyInstallContext("WE.ElderlyCare.Client.zip"), "VOO"));
            }

            if (_addEcPlanning)
            {
                _systemHandler.Add(new EcPlanningInstaller(InstallContext));
            }

            // PostInstaller is added last, after every selected system.
            _systemHandler.Add(new PostInstaller(InstallContext));
            Log.TraceMsg(LogEventType.Information, "System handlers initialized");
        }

        /// <summary>
        /// Every domain is checked before failing, so one exception names all domains with bad
        /// keys. For example, domains a, b and c with b and c invalid give "Invalid license key for
        /// domain(s) b,c".
        /// </summary>
        private void ValidateLicenseKeys()
        {
            bool licenseKeysAreValid = true;
            List<string> invalidLicenseKeyDomains = new List<string>();

            foreach (string domain in InstallationParameters.DomainNames)
            {
                if (!License.ValidateLicenseKey(InstallationParametersUtil.GetLicense(InstallationParameters, domain)))
                {
                    licenseKeysAreValid = false;
                    invalidLicenseKeyDomains.Add(domain);
                }
            }
            if (!licenseKeysAreValid)
            {
                throw new Exception("Invalid license key for domain(s) " + string.Join(",", invalidLicenseKeyDomains));
            }
        }

        /// <summary>
        /// Requires every domain's license to carry the same country as the first. For example,
        /// countries se, SE and se pass because the comparison ignores case, while se and fi throw.
        /// With no domains the loop does not run and nothing is checked.
        /// </summary>
        private void ValidateLicenses()
        {
            List<License> licenses = InstallationParameters.DomainNames.Select(domain => InstallContext.GetLicenseForDomain(domain)).ToList();

            foreach (License validatedLicense in licenses)
            {
                string firstCountry = licenses.First().Land;
                if (licenses.All(license => license.Land.Equals(firstCountry, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Each license is logged as validated only after the country check passes for
                    // the whole list.
                    Log.TraceMsg(LogEventType.Information, "License {0} issued " + validatedLicense.IssuedTimeStamp + " was successfully validated.", validatedLicense.Namn);
                }
                else
                {
                    if (!licenses.All(license => license.Land.Equals(firstCountry, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        throw new Exception("Invalid license country combination.");
                    }
                }
            }
        }

        /// <summary>
        /// Setup the systems which should be treated as enabled on current system.
        /// </summary>
        private void InitSystemsToInstall(InstallationAction action)
        {
            // The list is copied, so adding the system domain below does not change
            // InstallationParameters.
            List<string> domains = new List<string>(InstallationParameters.DomainNames);

            // With no domain names, the configuration's system domain id is used as the single
            // domain.
            if (!domains.Any())
            {
                // Domain B special case
                domains.Add(ConfigurationManager.SystemDomainId);
            }

            Log.TraceMsg(LogEventType.Information, "Selecting systems to install for: {0}", string.Join(",", domains));

            foreach (string domain in domains)
            {
                string country = null;
                try
                {
                    // The system domain has no license, so its country is read from the "Country"
                    // parameter, and an empty or missing value is an error.
                    if (domain.Equals(ConfigurationManager.SystemDomainId))
                    {
                        country = InstallationParameters.GetValue("Country", "");
                        if (string.IsNullOrEmpty(country))
                        {
                            throw new Exception("No country is defined in installation parameters.");
                        }
                    }
                    else
                    {
                        // Other domains take their country from their license's Land value.
                        country = InstallContext.GetLicenseForDomain(domain).Land;
                    }
                }
                catch (Exception)
                {
                    // For Rollback and Uninstall a failed lookup leaves the country empty. The
                    // loop then continues, and Kar, Kir and Voo cannot be enabled for that domain,
                    // since they need a matching country.
                    country = string.Empty;
                    if (action.Equals(InstallationAction.Install) || action.Equals(InstallationAction.ActivateFeatures))
                    {
                        // Install and ActivateFeatures need a country to choose systems, so the
                        // lookup failure is rethrown there, and Init wraps it.
                        throw;
                    }
                }

                // The trailing OR keeps a flag true once any domain has enabled it. For example,
                // Titan enabled only for the second of two domains still ends up true.
                _addTitan = InstallationParameters.IsEnabledDomain(domain, SubSystem.Titan, InstallationParametersUtil.GetThisServer(InstallationParameters)) || _addTitan;
                _addVelletec = InstallationParameters.IsEnabledDomain(domain, SubSystem.Velletec, InstallationParametersUtil.GetThisServer(InstallationParameters)) || _addVelletec;
                _addGem = InstallationParameters.IsEnabledDomain(domain, SubSystem.Gem, InstallationParametersUtil.GetThisServer(InstallationParameters)) || _addGem;

                // Uninstall sets only the Titan, Velletec and Gem flags, so the remaining systems
                // get no installer on uninstall.
                if (!action.Equals(InstallationAction.Uninstall))
                {
                    // Kar needs a domain with country "fi", Kir needs "se", and Voo needs "se" or
                    // "no". The match is case-sensitive, so a country of "FI" does not enable Kar.
                    _addKar = (InstallationParameters.IsEnabledDomain(domain, SubSystem.Kar, InstallationParametersUtil.GetThisServer(InstallationParameters)) && country.Equals("fi")) || _addKar;
                    _addKir = (InstallationParameters.IsEnabledDomain(domain, SubSystem.Kir, InstallationParametersUtil.GetThisServer(InstallationParameters)) && country.Equals("se")) || _addKir;
                    _addBou = InstallationParameters.IsEnabledDomain(domain, SubSystem.Bou, InstallationParametersUtil.GetThisServer(InstallationParameters)) || _addBou;
                    _addFtb = InstallationParameters.IsEnabledDomain(domain, SubSystem.Ftb, InstallationParametersUtil.GetThisServer(InstallationParameters)) || _addFtb;
                    _addIfo = InstallationParameters.IsEnabledDomain(domain, SubSystem.Ifo, InstallationParametersUtil.GetThisServer(InstallationParameters)) || _addIfo;
                    _addVoo = (InstallationParameters.IsEnabledDomain(domain, SubSystem.Voo, InstallationParametersUtil.GetThisServer(InstallationParameters)) && (country.Equals("se") || country.Equals("no"))) || _addVoo;
                    _addEcPlanning = InstallationParameters.IsEnabledDomain(domain, SubSystem.EcPlanning, InstallationParametersUtil.GetThisServer(InstallationParameters)) || _addEcPlanning;
                    // Asp is enabled when the server has the DB role, lacks the SQL role, and Bou
                    // has been enabled for a domain processed so far.
                    _addAsp = InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.DB) && !InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.SQL) && _addBou;
                }
            }

            // Titan and Velletec both check for the same Titan client package.
            _addTitanClientFromManifest = _addTitan && ExistsArtifact("WE.Platform.Titan.Client.zip");
            _addVelletecClientFromManifest = _addVelletec && ExistsArtifact("WE.Platform.Titan.Client.zip");
            _addXFilesClientFromManifest = _addGem && ExistsArtifact("WE.Common.XFiles.Client.zip");
            _addPccClientfromManifest = _addGem && ExistsArtifact("WE.Common.PCC.Client.zip");
            _addKarClientfromManifest = _addKar && ExistsArtifact("WE.Common.Population.Fi.Client.zip");
            _addKirClientfromManifest = _addKir && ExistsArtifact("WE.Common.Population.Se.Client.zip");
            _addBouClientfromManifest = _addBou && ExistsArtifact("PRIVITIA.Welfare.Classic.BOU.Client.Package.zip");
            // The FTB and IFO client checks use the context country, so they look for the same
            // package names that InitSystemHandlers later passes to ModifyInstallContext.
            _addFtbClientfromManifest = _addFtb && ExistsArtifact(InstallContext.IsCountry("se") ? "WE.Common.Ftb.Se.Client.zip": "WE.Common.Ftb.Fi.Client.zip");
            _addIfoClientfromManifest = _addIfo && ExistsArtifact(InstallContext.IsCountry("se") ? "WE.FamilyCare.Se.Client.zip" : "WE.FamilyCare.Fi.Client.zip");
            _addVooClientfromManifest = _addVoo && ExistsArtifact("WE.ElderlyCare.Client.zip");

            Log.TraceMsg(LogEventType.Information, "Systems selected");
        }

        private void InitContextParameters(InstallationAction action)
        {
            // The parameter snapshot is written only for Install.
            if (action.Equals(InstallationAction.Install))
            {
                PreserveParameterFile();
            }
        }

        private void LogBaseInformation(InstallationAction action)
        {
            if (action.Equals(InstallationAction.Install))
            {
                // A classic-only installation logs just the sub system package message and skips
                // the version comparison.
                if (InstallationParametersUtil.OnlyClassic(InstallContext.InstallationParameters))
                {
                    Log.TraceMsg(LogEventType.Information, "Installing sub system package");
                }
                else if (InstallContext.ExistingInstallationInfo.Installed)
                {
                    // The existing level and the package level are both turned into strings before
                    // comparing, so an equal version is logged as a reinstall rather than an
                    // upgrade.
                    string fromLevel = VersionUtil.LevelToString(InstallContext.ExistingInstallationInfo.Level);
                    string toLevel = VersionUtil.Normalize(InstallContext.PackageInformation.Level);
                    if (!fromLevel.Equals(toLevel))
                    {
                        Log.TraceMsg(LogEventType.Information, "Upgrading Lifecare from {0} to {1}.", fromLevel, toLevel);
                    }
                    else
                    {
                        Log.TraceMsg(LogEventType.Information, "Reinstalling Lifecare with version {0}.", toLevel);
                    }
                    // A last successful level of zero or less is treated as not recorded and is
                    // not logged.
                    if (InstallContext.ExistingInstallationInfo.LastSuccessfullLevel > 0)
                    {
                        string lastSuccessfullLevel = VersionUtil.LevelToString(InstallContext.ExistingInstallationInfo.LastSuccessfullLevel);
                        Log.TraceMsg(LogEventType.Information, "Last successfull version = {0}.", lastSuccessfullLevel);
                    }
                }
                else
                {
                    string toLevel = VersionUtil.Normalize(InstallContext.PackageInformation.Level);
                    Log.TraceMsg(LogEventType.Information, "Installing Lifecare with version {0}.", toLevel);
                }
            }
            else if (action.Equals(InstallationAction.Uninstall))
            {
                Log.TraceMsg(LogEventType.Information, "Uninstalling Lifecare.");
            }
            else if (action.Equals(InstallationAction.ActivateFeatures))
            {
                Log.TraceMsg(LogEventType.Information, "Activating features.");
            }

            // Rollback gets no action-specific line, but it still logs the domain, server, roles
            // and target directory below.
            if (!string.IsNullOrWhiteSpace(InstallationParameters.GetSingleDomain()))
            {
                Log.TraceMsg(LogEventType.Information, "Single domain = {0}.", InstallationParameters.GetSingleDomain());
            }
            Log.TraceMsg(LogEventType.Information, "Server name = {0}.", InstallationParametersUtil.GetThisServer(InstallationParameters));
            // The roles are joined by GetFriendlyList, for example "DB, SQL and Titan".
            Log.TraceMsg(LogEventType.Information, "Server roles = {0}.", GetFriendlyList(InstallationParametersUtil.GetServerRole(InstallationParameters).ToList()));
            Log.TraceMsg(LogEventType.Information, "Target directory = {0}.", InstallContext.TargetDirectory);
            Log.TraceMsg(LogEventType.Verbose, "Using installation parameters from {0}", InstallationParameters.GetParameterSource());
        }

        private void UpdateStatus(int systemCount, int totalActionCount)
        {
            // No callback means no progress report. A missing or empty "InstallationType"
            // parameter is reported as "DefaultInstallation".
            if (InstallContext.OnInstallationStart != null)
            {
                string installationType = string.IsNullOrEmpty(InstallationParameters.GetValue("InstallationType", "")) ? "DefaultInstallation" : InstallationParameters.GetValue("InstallationType", "");
                InstallContext.OnInstallationStart(installationType, systemCount, totalActionCount);
            }
        }

        private void PreserveParameterFile()
        {      
            // An empty log directory skips the snapshot entirely; otherwise the directory is
            // created if needed.
            string directoryPath = InstallContext.InstallLogDirectory;
            if (!string.IsNullOrEmpty(directoryPath))
            {
                System.IO.Directory.CreateDirectory(directoryPath);

                InstallationParametersXml parameters = new InstallationParametersXml();
                InstallationParametersUtil.CopyTo(InstallationParameters, parameters);
                // The file name includes the install id, so each run keeps its own copy, for
                // example "installationparameters_42.xml" for id 42.
                parameters.Save(Path.Combine(directoryPath, "installationparameters_" + InstallContext.InstallId + ".xml"));
            }
        }

        private void InitConfigurationManager()
        {
            // The meta service address is applied when this server lacks the Titan role or an
            // installation already exists.
            if (!InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Titan) || InstallContext.ExistingInstallationInfo.Installed)
            {
                string metaServiceUri = InstallationParametersUtil.MetaServiceUri(InstallationParameters);
                // An already initialized ConfigurationManager is left alone. A malformed address
                // makes the Uri constructor throw, which Init then wraps.
                if (!ConfigurationManager.IsInitialized && !string.IsNullOrEmpty(metaServiceUri))
                {
                    ConfigurationManager.MetaServiceUri = new Uri(metaServiceUri);
                }
            }
        }

        /// <summary>
        /// Deletes depth-first. Subfolders are handled by recursion and files by
        /// DeleteInstallTempFile, and the folder itself is removed only if everything inside it
        /// succeeded. With no path it starts at the install temp directory, and a missing path
        /// counts as success.
        /// </summary>
        private bool DeleteInstallTempFolder(string path = null)
        {
            bool result = true;
            if (string.IsNullOrWhiteSpace(path))
            {
                path = InstallContext.InstallTempDirectory;
            }
            if (!InstallContext.Os.Directory.Exists(path))
            {
                return true;
            }
            foreach (string directory in InstallContext.Os.Directory.GetDirectories(path))
            {
                // A failure in one subfolder does not stop the others from being cleared; it only
                // marks this level as failed.
                if (!DeleteInstallTempFolder(directory))
                {
                    result = false;
                }
            }
            foreach (var file in InstallContext.Os.Directory.GetFiles(path))
            {
                if (!DeleteInstallTempFile(file))
                {
                    result = false;
                }
            }
            // If FileCache.db is left in a subfolder, that subfolder and every parent up to the
            // root are kept. Everything else in them is still deleted.
            if (result)
            {
                try
                {
                    InstallContext.Os.Directory.Delete(path, true);
                }
                catch (Exception)
                {
                    // A failed final delete is reported through the return value rather than
                    // thrown.
                    result = false;
                }
            }

            return result;
        }

        private bool DeleteInstallTempFile(string path)
        {
            if (!InstallContext.Os.File.Exists(path))
            {
                return true;
            }
            try
            {
                // The two cache database files are never deleted and report false. The comparison
                // ignores case, so "filecache.db" is kept too.
                string[] excludedFiles = new string[] { "FileCache.db", "SqlFileCache.db" };
                string fileName = Path.GetFileName(path);

                // A path with no file name part is also left in place and reported as not deleted.
                if (!string.IsNullOrWhiteSpace(fileName) && !excludedFiles.Any(k => k.Equals(fileName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    InstallContext.Os.File.Delete(path);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Joins items with commas and "and" before the last one: ["A","B","C"] gives "A, B and C",
        /// ["A","B"] gives "A and B", one item is returned alone, and an empty list gives an empty
        /// string.
        /// </summary>
        private static string GetFriendlyList(IReadOnlyList<string> list)
        {
            var result = string.Empty;
            for (var i = 0; i < list.Count; i++)
            {
                var n = list[i];
                if (i == 0) result += n;
                else if (i == list.Count - 1) result += $" and {n}";
                else result += $", {n}";
            }
            return result;
        }
        private void SaveLastSuccessfullLevel(bool success)
        {
            // The package level is written to the registry only after a successful run that is not
            // classic-only, so a failed run leaves the previous value in place.
            if (success && !InstallationParametersUtil.OnlyClassic(InstallContext.InstallationParameters))
            {
                InstallContext.Registry.WriteRegistryKey("LastSuccessfullLevelInteger", InstallContext.PackageInformation.Level);
            }
        }
    }
}
