/*
 * Writes per-domain settings into the TSS security server and records that server's location in
 * the metadata service. Run visits every configured domain in turn. For each one, HandleDomain
 * connects on port 2100 as the configured admin and activates SysRole. It then writes the base and
 * environment settings, stores the name-server, security-server and domain values in the meta
 * domain, and finally adds the block for the SubSystem given to the constructor. All TSS writes go
 * through CreateOrOpenObject, which opens an object or creates it when opening throws, and the
 * Write helpers, which turn a rejected write into an ActionException; WriteOnce fills only keys
 * that are still blank, so values already set survive a rerun.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1; // State and ConfigurationValueType of IConfigurationWriter
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using OpenAttribute = PRIVITIA.Welfare.Common.TSS.Entities.OpenAttribute;
using WriteAttribute = PRIVITIA.Welfare.Common.TSS.Entities.WriteAttribute;
using ReadAttribute = PRIVITIA.Welfare.Common.TSS.Entities.ReadAttribute;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LogEventType = PRIVITIA.Welfare.LifecareInstaller.Common.Log.LogEventType;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    using SecurityService = PRIVITIA.Welfare.Common.TSS.SecurityService; // the TSS client, not Setup.SecurityService

    public class TssDomainValuesAction : BaseAction, IAction
    {
        /// <summary>
        /// Schema text imported only when writing the PCC values fails: three CRLF-separated
        /// AddMetaKey records that declare PCC.Ciceron.NameServer, PCC.Ciceron.SecurityServer and
        /// PCC.Installed.Latest, each followed by its pipe-separated attributes.
        /// </summary>
        private const string PccMetaSchema =
            "AddMetaKey|PCC.Ciceron.NameServer|String|Trusted|Global|Domain\r\nAddMetaKey|PCC.Ciceron.SecurityServer|String|Trusted|Global|Domain\r\nAddMetaKey|PCC.Installed.Latest|String|Trusted|Global|System\r\n";

        #region Private Variables

        /// <summary>
        /// Chooses which configuration object AddBaseInformation writes and which subsystem block
        /// HandleDomain runs; only None, Ifo and Voo get an extra block.
        /// </summary>
        private readonly SubSystem _system;
        /// <summary>
        /// Fixed to 2100 in the constructor; the SecurityServer meta value appends ":2100" as a
        /// literal and does not read this field.
        /// </summary>
        private readonly int _tssPort;

        #endregion

        #region Properties

        public string Description { get { return "Configuring domains in TSS"; } }

        public TssDomainValuesAction(IInstallContext installContext, SubSystem system)
            : base(installContext)
        {
            _system = system;
            _tssPort = SecurityService.DefaultPort;
        }

        private int TssPort
        {
            get { return _tssPort; }
        }

        #endregion

        #region Public Methods

        public bool ShouldBeAdded()
        {
            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Domains are handled one after another; an exception in one domain leaves the loop, so
        /// the domains after it are not configured.
        /// </summary>
        protected override void Run()
        {
            foreach (var domain in InstallationParameters.DomainNames)
            {
                HandleDomain(domain);
            }
        }

        private void HandleDomain(string domain)
        {
            Log.TraceMsg(LogEventType.Debug, "Configuring domain {0}", domain);

            try
            {
                var tssAdmin = InstallationParameters.GetValue("TssAdmin", string.Empty);
                // The password lookup is given the admin name along with the parameter key, and
                // both are read again for every domain.
                var tssAdminPassword = InstallContext.GetPassword("TssAdminPassword", tssAdmin);
                
                // The service is disposed when this block ends, after all writes for the domain.
                using (var securityService = new SecurityService(InstallationParameters.GetValue("TssServer", string.Empty), TssPort, domain))
                {
                    try
                    {
                        // Connection and role failures are rethrown with a message built from
                        // securityService.Status.Description, not from the caught exception.
                        securityService.Connect(tssAdmin,tssAdminPassword);
                    }
                    catch (Exception)
                    {
                        throw new ActionException("Failed to connect to domain " + domain + ": " + securityService.Status.Description);
                    }

                    try
                    {
                        // The role is activated before any object is opened or written below.
                        securityService.ActivateRole("SysRole");
                    }
                    catch (Exception)
                    {
                        throw new ActionException("Failed to activate role in domain " + domain + ": " + securityService.Status.Description);
                    }

                    // Base values and meta values are written for every subsystem; the branch
                    // below adds at most one subsystem block.
                    AddBaseInformation(securityService);
                    AddBaseInformationMeta(domain);
                    if (_system == SubSystem.None)
                    {
                        AddCommonInformation(securityService, domain);
                    }
                    else if (_system == SubSystem.Ifo)
                    {
                        AddIfoPersonInformation(securityService, domain);
                    }
                    else if (_system == SubSystem.Voo)
                    {
                        AddVooInformation(securityService, domain);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the ActionExceptions above, is wrapped in a plain
                // Exception whose message points at the TSS transaction log; the specific cause is
                // kept as InnerException.
                throw new Exception("Failed to add configuration to tss. Please check if the transaction log for TSS in SQL server is full.", ex);
            }
        }

        private void AddBaseInformationMeta(string domain)
        {
            // The first attempt assumes the meta keys already exist; if it throws, the schema is
            // imported and the whole write is retried once, and a second failure is wrapped with a
            // message naming the MetaService.
            try
            {
                AddPccValuesToMeta(domain);
            }
            catch (Exception)                
            {
                try
                {
                    ImportMetaSchema();
                    AddPccValuesToMeta(domain);
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to add TSS location to MetaService(PCC.Ciceron).", ex);
                }
            }
        }

        private void AddPccValuesToMeta(string domain)
        {
            // Values go to the meta domain derived for this domain under the "*-*" scope;
            // NameServer and SecurityServer are hidden and SecurityDomain is visible. Without a
            // TssServer parameter both fall back to localhost, giving NameServer "localhost" and
            // SecurityServer "localhost:2100".
            var configurationWriter = InstallContext.ConfigurationManager.GetWriter(InstallationParametersUtil.GetMetaDomain(InstallationParameters, domain));
            configurationWriter.AddValue("*-*", State.Hidden, "PCC.Ciceron.NameServer", InstallationParameters.GetValue("TssServer", "localhost"));
            configurationWriter.AddValue("*-*", State.Hidden, "PCC.Ciceron.SecurityServer", InstallationParameters.GetValue("TssServer", "localhost") + ":2100");
            configurationWriter.AddValue("*-*", State.Visible, "PCC.Ciceron.SecurityDomain", domain);
            // If Flush or any AddValue throws, AddBaseInformationMeta imports the schema and runs
            // this whole method again, so the three values are written a second time.
            configurationWriter.Flush();

            // PCC.Installed.Latest stores the package level in the system domain and is skipped
            // when only the classic installation is selected.
            if (!InstallationParametersUtil.OnlyClassic(InstallContext.InstallationParameters))
            {
                var systemConfiguration = InstallContext.ConfigurationManager
                    .GetWriter(ConfigurationManager.SystemDomainId);
                systemConfiguration.AddValue("*-*", State.Visible, "PCC.Installed.Latest",
                    InstallContext.PackageInformation.Level);
                systemConfiguration.Flush();
            }
        }

        /// <summary>
        /// Virtual, so the import can be replaced. It reads PccMetaSchema through a StringReader
        /// into the system domain, using a new ExecutionContext.
        /// </summary>
        protected virtual void ImportMetaSchema()
        {
            var executionContext = new PRIVITIA.Welfare.Common.ExecutionContext();
            var metaCommandProcessor = new CommandProcessor(executionContext);
            metaCommandProcessor.Import(InstallContext.ConfigurationManager.SystemDomain.DomainId, new StringReader(PccMetaSchema), true);
        }

        private void AddBaseInformation(SecurityService securityService)
        {
            //Konfigurationsuppgifter TCC allmänt 
            var configurationObjectName = GetConfigurationObject(_system);
            // The subsystem's configuration object is marked hidden; Version and Current are
            // stamped only when the installation is not classic-only.
            if (!string.IsNullOrWhiteSpace(configurationObjectName))
            {
                using (var konfiguration = CreateOrOpenObject(securityService, configurationObjectName,
                    SecurityObjectType.Service, OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
                {
                    Write(konfiguration, "Object", "Hidden", 1);
                    if (!InstallationParametersUtil.OnlyClassic(InstallContext.InstallationParameters))
                    {
                        Write(konfiguration, "Version", "Program", InstallContext.ProcapitaVersion);
                        // Section "Current" takes a key named after the package level, holding the
                        // local time as MM/dd/yy HH:mm:ss, e.g. 03/14/24 09:05:00.
                        Write(konfiguration, "Current", InstallContext.PackageInformation.Level,
                            DateTime.Now.ToString("MM/dd/yy HH:mm:ss"));
                    }
                }
            }
            //Miljökonfiguration
            using (var konfiguration = CreateOrOpenObject(securityService, "MMM.Konfiguration",
                SecurityObjectType.Service, OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
            {
                // Install/TimeStamp is local time as yyyyMMddHHmm, e.g. 202403140905, and is
                // rewritten on every run.
                Write(konfiguration, "Install", "TimeStamp", DateTime.Now.ToString("yyyyMMddHHmm"));
                // BlockSize is written only when the TSS database type is sqlserver, compared
                // without regard to case; with the codebase default it is left as it is.
                if (InstallationParameters.GetValue("TssDatabaseType", "codebase").Equals("sqlserver", StringComparison.InvariantCultureIgnoreCase))
                {
                    Write(konfiguration, "Option", "BlockSize", "10000000");
                }
            }
        }

        private void AddCommonInformation(SecurityService securityService, string domain)
        {            
            // The domain's license supplies KundId below.
            var license = InstallContext.GetLicenseForDomain(domain);

            //Lifecare allmänt
            using (var konfiguration = CreateOrOpenObject(securityService, "TTT.Konfiguration",
                SecurityObjectType.Service, OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
            {
                // TTT.Konfiguration receives the country looked up for this domain.
                Write(konfiguration, "Option", "Country", InstallContext.GetCountry(domain));
            }

            //Konfigurationsuppgifter TCC allmänt 
            using (var konfiguration = CreateOrOpenObject(securityService, "TCC.Konfiguration",
                SecurityObjectType.Service, OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
            {
                Write(konfiguration, "Option", "Hidden", 1);
                Write(konfiguration, "Option", "Description", "Konfigurationsuppgifter TCC allmänt");
                // TSS gets the metaservice URI and the same meta domain name that
                // AddPccValuesToMeta writes to, so each service holds the other's location.
                Write(konfiguration, "Metaservice", "URI", InstallationParametersUtil.MetaServiceUri(InstallationParameters));
                Write(konfiguration, "Metaservice", "DOMAIN", InstallationParametersUtil.GetMetaDomain(InstallationParameters,domain));
                Write(konfiguration, "Data", "KundId", license.KundId);

                Write(konfiguration, "Data", "EnvironmentType", InstallationParameters.GetValue("EnvironmentIdentifier",string.Empty));
                Write(konfiguration, "Data", "DomainIdentifier", InstallationParameters.GetDomainValue(domain, "DomainIdentifier", string.Empty));

                WriteOnce(konfiguration, "Cloud", "Url", "https://" + InstallContext.CloudHost + "/WE.Flow.Web/");
                
                // The forward proxy domain is written only on installs without the Cloud role, as
                // the VelletecServicesBase public address plus /ForwardProxy/.
                if (!InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Cloud))
                {
                    Write(konfiguration, "WeAgent", "ForwardProxyDomain",
                        InstallationParameters.GetPublicAddress("VelletecServicesBase") + "/ForwardProxy/");
                }
                var webServerHostname = InstallationParametersUtil.GetPublicAddressHost(InstallationParameters, "WebBase");
                // Hostname is skipped when WebBase has no public host.
                if (!string.IsNullOrWhiteSpace(webServerHostname))
                {
                    Write(konfiguration, "WebServer", "Hostname", webServerHostname);
                }
                // Every SubSystem value is enumerated, not only the enabled ones; each public
                // address whose key ends in "Base" is written under WebServer with that key.
                foreach (SubSystem entry in Enum.GetValues(typeof(SubSystem)))
                {
                    foreach (var publicAddress in InstallationParameters.GetPublicAddresses(entry).Where(a => a.Key.EndsWith("Base")))
                    {
                        Write(konfiguration, "WebServer", publicAddress.Key, publicAddress.Value);
                    }
                }
            }

            //Gemensamafunktioner kataloger
            using (var konfiguration = CreateOrOpenObject(securityService, "Gem.Kataloger",
                SecurityObjectType.Service, OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
            {
                // The Gem.Application root sits per domain under TargetDirectory\ApplicationData
                // and is set only when blank; values have the form label#Gem#path.
                var applicationDataDirectory = Path.Combine(InstallationDirectories.TargetDirectory, "ApplicationData\\" + domain);
                WriteOnce(konfiguration, "Entries", "Gem.Application", "Gem Application root#Gem#" + applicationDataDirectory);

                // Gem.Integration has its own rule: a blank value gets a default, and an existing
                // value is replaced only in the single-domain case handled in the else branch.
                var value = Read(konfiguration, "Entries", "Gem.Integration");
                // The per-domain folder Integrationer\<domain> is used when BoU is enabled or more
                // than one domain is installed; otherwise all domains share Integrationer. For
                // example, one domain without BoU gives TargetDirectory\Integrationer.
                if (string.IsNullOrEmpty(value))
                {
                    // No value already set, use default value
                    var integrationDirectory =
                        InstallationParametersUtil.IsAnyEnabled(InstallContext.InstallationParameters, SubSystem.BoU) ||
                        InstallContext.InstallationParameters.DomainNames.ToArray().Length > 1
                            ? Path.Combine(InstallationDirectories.TargetDirectory,
                                "Integrationer\\" + domain)
                            : Path.Combine(InstallationDirectories.TargetDirectory, "Integrationer");
                    Write(konfiguration, "Entries", "Gem.Integration", "Gem Integration root#Gem#" + integrationDirectory);
                }
                else
                {
                    // There was an existing value, and the value was the default installed by PRIVITIA.Welfare.LifecareInstaller
                    if (!InstallationParametersUtil.IsAnyEnabled(InstallContext.InstallationParameters, SubSystem.BoU) && InstallContext.InstallationParameters.DomainNames.ToArray().Length == 1 &&
                        value.Equals("Gem Integration root#Gem#" + Path.Combine(InstallationDirectories.TargetDirectory, "Integrationer\\" + domain), StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Reached when the install is single-domain without BoU and the stored
                        // value equals TargetDirectory\Integrationer\<domain>, compared without
                        // regard to case with the labelled path; the value is then reset to the shared
                        // folder.
                        var integrationDirectory = Path.Combine(InstallationDirectories.TargetDirectory, "Integrationer");
                        Write(konfiguration, "Entries", "Gem.Integration", "Gem Integration root#Gem#" + integrationDirectory);
                    }
                }
                
            }
            //MMM.Konfiguration
            if (InstallationParameters.GetDomainValue(domain, "Tcu", InstallationParameters.GetValue("Tcu", "true")).IsBool(false))
            {
                // Reached when the domain's Tcu value, which falls back to the global Tcu and then
                // to "true", passes IsBool with false as its argument; Download in
                // MMM.Konfiguration is then set to 0.
                using (var konfiguration = CreateOrOpenObject(securityService, "MMM.Konfiguration",
                    SecurityObjectType.Service, OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
                {
                    Write(konfiguration, "Option", "Download", 0);
                }
            }

            // Only installs with the Cloud role set Clear/PrintData to 1 in Gem.ReportManager.
            if (InstallationParametersUtil.HasRoles(InstallationParameters, ServerRole.Cloud))
            {
                using (var konfiguration = CreateOrOpenObject(securityService, "Gem.ReportManager",
                    SecurityObjectType.Service, OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
                {
                    Write(konfiguration, "Clear", "PrintData", 1);
                }
            }

            //Create host
            var computerName = GetComputerName();
            
            // The host object is named by the machine name cut at its first dot and is added as a
            // containment of LocalUser, linking this machine to the local user in this domain.
            using (var computerObject = CreateOrOpenObject(securityService, computerName, SecurityObjectType.Host,
                OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
            {
                // LocalUser is opened, never created; if opening it throws, the exception reaches
                // the catch in HandleDomain.
                using (var localUser = securityService.OpenObject("LocalUser", SecurityObjectType.User,
                    OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
                    localUser.AddContainment(computerObject);
            }
        }

        private void AddIfoPersonInformation(SecurityService securityService, string domain)
        {
            // lan and komu come from ReadFileForLanAndKomu and are empty when the lookup file is
            // missing or no row matches.
            var country = InstallContext.GetCountry(domain);
            var customerId = InstallContext.GetCustomerId(domain);
            var lan = string.Empty;
            var komu = string.Empty;

            //Read information from file ld0d\ld0f0q01.txt or ld0d\ld0f0q01fi.txt
            ReadFileForLanAndKomu(country, customerId, out lan, out komu);

            //Vid tak-upptagning används första tsk-värdet i ld0f0q01 när fältet i person är blankt
            using (var konfiguration = CreateOrOpenObject(securityService, "IFO.Person",
                SecurityObjectType.AttachAttribute, OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
            {
                // For "se", Län and Kommun are written only when found, so earlier values stay;
                // Medborg and Födland default to 15 only when blank.
                if (country == "se")
                {
                    if (!string.IsNullOrWhiteSpace(lan))
                    {
                        Write(konfiguration, "Option", "Län", lan);
                    }
                    if (!string.IsNullOrWhiteSpace(komu))
                    {
                        Write(konfiguration, "Option", "Kommun", komu);
                    }
                    WriteOnce(konfiguration, "Option", "Medborg", 15);
                    WriteOnce(konfiguration, "Option", "Födland", 15);
                }
                else
                {
                    // For any other country Län is always cleared; Kommun is written only when
                    // found, and Medborg and Födland default to 999980246 only when blank.
                    Write(konfiguration, "Option", "Län", string.Empty);
                    if (!string.IsNullOrWhiteSpace(komu))
                    {
                        Write(konfiguration, "Option", "Kommun", komu);
                    }
                    WriteOnce(konfiguration, "Option", "Medborg", 999980246);
                    WriteOnce(konfiguration, "Option", "Födland", 999980246);
                }
            }

        }

        private void AddVooInformation(SecurityService securityService, string domain)
        {
            //Konfigurationsuppgifter TCC allmänt 
            using (var konfiguration = CreateOrOpenObject(securityService, "TCC.Konfiguration",
            SecurityObjectType.Service, OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
            {
                // The Vooservice URI in TCC.Konfiguration takes the ElderlyCareServicesBase public
                // address.
                Write(konfiguration, "Vooservice", "URI", InstallationParameters.GetPublicAddress("ElderlyCareServicesBase"));
            }

            using (var configuration = CreateOrOpenObject(securityService, "VoO.Konfiguration", SecurityObjectType.Service,
                OpenAttribute.Attach | OpenAttribute.UpdateDatabase))
            {
                var host = InstallationParametersUtil.GetThisServer(InstallationParameters);
                var thumbprint = InstallationParameters.GetHostValue(host, "CertificateThumbprintForServices", string.Empty);
                // The protocol is derived from this server's services certificate thumbprint, with
                // no load balancer; a missing thumbprint is passed on as an empty string.
                var protocol = InstallationParametersUtil.GetWebProtocol(LoadBalancerType.None, thumbprint);

                // Both login URLs target localhost port 23116 and carry the meta domain as the
                // domain query value: V2 InternalService for InMovitLapsCare.Login, V1 ClientData
                // for InMovit.Login.
                Write(configuration, "InMovitLapsCare.Login", "URL", protocol +
                    "://localhost:23116/PRIVITIA.Welfare.IntegrationModule.Services/V2/InternalService.svc?domain=" +
                             InstallationParametersUtil.GetMetaDomain(InstallContext.InstallationParameters, domain));
                Write(configuration, "InMovit.Login", "URL", protocol +
                    "://localhost:23116/PRIVITIA.Welfare.IntegrationModule.Services/V1/mainsystem.svc/ClientData?domain=" +
                             InstallationParametersUtil.GetMetaDomain(InstallContext.InstallationParameters, domain));
            }
        }

        private void ReadFileForLanAndKomu(string country, string customerId, out string lan, out string komu)
        {
            // Both outputs start empty and stay empty unless a matching row is found.
            var returnLan = string.Empty;
            var returnKommun = string.Empty;

            // The file name is appended to the full ServerDirectory path without a separator, so
            // the path needs a trailing backslash. "se" in any case selects ld0f0q01.txt; any
            // other country selects ld0f0q01fi.txt.
            var filename = Path.GetFullPath(InstallContext.ServerDirectory);
            if (country.ToLower().Equals("se"))
            {
                filename = filename + "ld0d\\ld0f0q01.txt";
            }
            else
            {
                filename = filename + "ld0d\\ld0f0q01fi.txt";
            }

            // A missing file returns empty values without raising an error.
            if (!File.Exists(filename))
            {
                komu = "";
                lan = "";
                return;
            }

            // A customerId shorter than two characters skips the scan, and both values come back
            // empty.
            if (customerId.Length >= 2)
            {
                // LÄN rows are matched against the first two characters; KOMU rows against the
                // first four, or the whole id if it is shorter. For example, customerId 123456
                // gives lan2 "12" and kommun4 "1234".
                var lan2 = customerId.Substring(0, 2);
                var kommun4 = customerId.Substring(0, customerId.Length > 4 ? 4 : customerId.Length);

                string line;
                var start = false;
                // Encoding.Default reads the file with the system ANSI code page, so the match on
                // "LÄN" relies on the file using that code page.
                var file = new StreamReader(filename, Encoding.Default);
                while ((line = file.ReadLine()) != null)
                {
                    // Rows are ignored until the first line that starts with "-"; that line and
                    // every later line are parsed.
                    if (start == false)
                        if (line.StartsWith("-"))
                            start = true;
                    if (start)
                    {
                        // Runs of whitespace collapse to single spaces before the split, and rows
                        // with fewer than four fields are skipped. The first field is tsk, the
                        // second the row type and the last the id, so "A1  KOMU  text  1234" gives
                        // tsk A1, type KOMU and id 1234.
                        line = Regex.Replace(line, @"\s+", " ").Trim();
                        var parts = line.Split(' ');
                        if (parts.Length >= 4)
                        {
                            var tsk = parts[0];
                            var prodok = parts[1];
                            var id = parts[parts.Length - 1];

                            // Row types match without regard to case, but ids must match exactly;
                            // a later matching row overwrites an earlier one, so the last match
                            // wins.
                            if (prodok.ToUpper().Equals("KOMU"))
                            {
                                if (id.Equals(kommun4))
                                {
                                    returnKommun = tsk;
                                }
                            }
                            else if (prodok.ToUpper().Equals("LÄN"))
                            {
                                if (id.Equals(lan2))
                                {
                                    returnLan = tsk;
                                }
                            }
                        }
                    }
                }
                file.Close();
            }
            lan = returnLan;
            komu = returnKommun;
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Cuts the machine name at its first dot, e.g. HOST.dom gives HOST; a name without a dot,
        /// or one whose first character is the dot, is returned unchanged.
        /// </summary>
        private static string GetComputerName()
        {
            var computerName = Environment.MachineName;
            var dot = computerName.IndexOf(".", StringComparison.Ordinal);
            return (dot > 0) ? computerName.Substring(0, dot) : computerName;
        }

        /// <summary>
        /// Reads from the database with an empty default, so a missing key reads as empty.
        /// </summary>
        private static string Read(ISecurityObject tssObject, string section, string key, string defaultValue = "")
        {
            return tssObject.Read(section, key, defaultValue, ReadAttribute.Database);
        }

        /// <summary>
        /// A false return from the object's Write becomes an ActionException that names the value,
        /// key, section and object id.
        /// </summary>
        private static void Write(ISecurityObject tssObject, string section, string key, string value)
        {
            if (!tssObject.Write(section, key, value, WriteAttribute.UpdateDatabase))
            {                
                throw new ActionException("Failed to write \"" + value + "\" value to \"" + key + "\" key in \"" + section + "\" section on \"" + tssObject.Id + "\" object. Please check if the transaction log for TSS in SQL server is full. ");
            }
        }

        private static void Write(ISecurityObject tssObject, string section, string key, int value)
        {
            if (!tssObject.Write(section, key, value, WriteAttribute.UpdateDatabase))
            {
                throw new ActionException(string.Format(
                    "Failed to write \"{0}\" value to \"{1}\" key in \"{2}\" section on \"{3}\" object. Please check if the transaction log for TSS in SQL server is full.", value, key, section, tssObject.Id));
            }
        }

        /// <summary>
        /// Writes only when the current database value is null, empty or whitespace; any other
        /// existing value is kept.
        /// </summary>
        private static void WriteOnce(ISecurityObject tssObject, string section, string key, string value)
        {
            if (string.IsNullOrWhiteSpace(Read(tssObject, section, key)))
                Write(tssObject, section, key, value);
        }

        private static void WriteOnce(ISecurityObject tssObject, string section, string key, int value)
        {
            if (string.IsNullOrWhiteSpace(Read(tssObject, section, key)))
                Write(tssObject, section, key, value);
        }

        /// <summary>
        /// Any exception from OpenObject leads to CreateObject with the same id and type; the
        /// attribute argument is not passed to CreateObject.
        /// </summary>
        private static ISecurityObject CreateOrOpenObject(SecurityService securityService, string id, SecurityObjectType type, OpenAttribute attribute)
        {
            try
            {
                return securityService.OpenObject(id, type, attribute);
            }
            catch (Exception)
            {
                return securityService.CreateObject(id, type);
            }
        }

        #endregion

        #region Private Static Properties

        /// <summary>
        /// Sal and Sst share Gem.Konfiguration; values not listed in the switch get defaultObject.
        /// </summary>
        private static string GetConfigurationObject(SubSystem subsystem, string defaultObject = "TCC.Konfiguration")
        {
            switch (subsystem)
            {
                case SubSystem.Sal:
                case SubSystem.Sst:
                    return "Gem.Konfiguration";
                case SubSystem.Kir:
                    return "KIR.Konfiguration";
                case SubSystem.Kar:
                    return "KAR.Konfiguration";
                case SubSystem.Ifo:
                    return "IFO.Konfiguration";
                case SubSystem.Iof:
                    return "IoF.Konfiguration";
                case SubSystem.Voo:
                    return "VoO.Konfiguration";
                case SubSystem.BoU:
                    return "BoU.Konfiguration";
                case SubSystem.None:
                    return "TCC.Konfiguration";
                default:
                    return defaultObject;
            }
        }

        #endregion
    }
}
