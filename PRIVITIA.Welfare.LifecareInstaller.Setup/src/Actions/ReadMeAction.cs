using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class ReadMeAction : BaseAction, IAction
    {
        /// <summary>
        /// Defaults to the executing assembly when no assembly is passed to the constructor.
        /// </summary>
        private readonly Assembly _resourceAssembly;
        /// <summary>
        /// Resource names are this prefix, a dot and a file name. Example: assembly "X" and
        /// "IFO.txt" give "X.Resources.ReadMe.IFO.txt".
        /// </summary>
        private readonly string _resourcePath;
        private readonly IConfigurationManager _configurationManager;

        string IAction.Description
        {
            get { return "Readme"; }
        }


        public ReadMeAction(IInstallContext installContext, Assembly resourceAssembly = null)
            : base(installContext)
        {
            _configurationManager = InstallContext.ConfigurationManager;
            _resourceAssembly = resourceAssembly ?? Assembly.GetExecutingAssembly();
            _resourcePath = _resourceAssembly.GetName().Name + ".Resources.ReadMe";
        }

        public bool ShouldBeAdded()
        {
            return true;
        }

        protected override void Run()
        {
            var readMePath = Path.Combine(InstallationDirectories.TargetDirectory, "README.txt");
            var fileContent = new List<string>();

            // Deleting up front means a failure before WriteAllLines leaves no README at all
            // rather than the previous one.
            if (File.Exists(readMePath))
            {
                File.Delete(readMePath);
            }

            // Each domain repeats its templates with its own meta domain, so two domains with the
            // same subsystems yield two copies.
            foreach (var tssDomain in InstallationParameters.DomainNames)
            {
                var templateFileNames = GetDomainTemplateFileNames(tssDomain);
                fileContent.AddRange(GetTextForDomain(templateFileNames, InstallationParametersUtil.GetMetaDomain(InstallationParameters, tssDomain)));
            }

            AddMovableWebModulesContent(fileContent);

            File.WriteAllLines(readMePath, fileContent);
        }

        private void AddMovableWebModulesContent(List<string> fileContent)
        {
            var thisServer = InstallationParametersUtil.GetThisServer(InstallationParameters);

            // Each flag is true if any domain has that subsystem enabled on this server.
            var hasIfoDomain = InstallationParameters.DomainNames.Any(domain => InstallationParameters.IsEnabledDomain(domain, SubSystem.Check, thisServer));
            var hasVooDomain = InstallationParameters.DomainNames.Any(domain => InstallationParameters.IsEnabledDomain(domain, SubSystem.Health, thisServer));
            var hasKirDomain = InstallationParameters.DomainNames.Any(domain => InstallationParameters.IsEnabledDomain(domain, SubSystem.Common, thisServer));

            if (hasIfoDomain)
            {
                AddMovableWebSection(fileContent, "IFOMovableWeb.txt");
            }

            if (hasVooDomain)
            {
                AddMovableWebSection(fileContent, "VOOMovableWeb.txt");
            }

            // The shared section is added once when either flag is set, after the
            // subsystem-specific sections.
            if (hasIfoDomain | hasVooDomain)
            {
                AddMovableWebSection(fileContent, "CommonIFOVOOMovableWeb.txt");
            }

            if (hasKirDomain)
            {
                // The KIR section is added without the trailing NewLine entry that
                // AddMovableWebSection appends.
                fileContent.Add(ReadEmbeddedResource("KIRMovableWeb.txt"));
            }
        }

        private void AddMovableWebSection(ICollection<string> fileContent, string fileName)
        {
            fileContent.Add(ReadEmbeddedResource(fileName));
            // An entry holding NewLine, which WriteAllLines follows with its own line break, puts
            // blank lines between sections.
            fileContent.Add(System.Environment.NewLine);
        }

        private IEnumerable<string> GetDomainTemplateFileNames(string tssDomain)
        {
            List<string> templateFileNames = new List<string>();

            // The order of these checks fixes the section order: EDU, IFO, KIR, VOO. SubSystem.Bvb
            // selects EDU.txt.
            if (InstallationParameters.IsEnabledDomain(tssDomain, SubSystem.Bvb, InstallationParametersUtil.GetThisServer(InstallationParameters)))
            {
                templateFileNames.Add("EDU.txt");
            }

            if (InstallationParameters.IsEnabledDomain(tssDomain, SubSystem.Check, InstallationParametersUtil.GetThisServer(InstallationParameters)))
            {
                templateFileNames.Add("IFO.txt");
            }

            if (InstallationParameters.IsEnabledDomain(tssDomain, SubSystem.Common, InstallationParametersUtil.GetThisServer(InstallationParameters)))
            {
                templateFileNames.Add("KIR.txt");
            }

            if (InstallationParameters.IsEnabledDomain(tssDomain, SubSystem.Health, InstallationParametersUtil.GetThisServer(InstallationParameters)))
            {
                templateFileNames.Add("VOO.txt");
            }

            return templateFileNames;
        }

        private IEnumerable<string> GetTextForDomain(IEnumerable<string> templateFileNames, string metaDomain)
        {
            var result = new List<string>();

            foreach (var templateFileName in templateFileNames)
            {
                using (var stream = _resourceAssembly.GetManifestResourceStream(_resourcePath + "." + templateFileName))
                {
                    // A missing resource is skipped silently and adds neither text nor the
                    // separator entry.
                    if (stream != null)
                    {
                        using (var streamReader = new StreamReader(stream))
                        {
                            while (!streamReader.EndOfStream)
                            {
                                result.Add(Transform(streamReader.ReadLine(), metaDomain));
                            }

                            result.Add(System.Environment.NewLine);    
                        }
                    }
                }
            }

            return result;
        }

        private string Transform(string text, string metaDomain)
        {
            text = text.Replace("{domain}", metaDomain);

            if (text.Contains("mak://"))
            {
                // The whole line is replaced by the URI read with that line as key; a failed
                // lookup leaves an empty line.
                text = GetUri(text);
            }

            return text;
        }

        private string GetUri(string key)
        {
            System.Uri result;
            // Reads through the "*" reader and returns the URI's OriginalString, or an empty
            // string when TryReadUri fails.
            return !_configurationManager.GetReader("*").TryReadUri(key, out result) ? string.Empty : result.OriginalString;
        }

        private string ReadEmbeddedResource(string fileName)
        {
            using (var stream = _resourceAssembly.GetManifestResourceStream(_resourcePath + "." + fileName))
            {
                // A missing resource yields an empty string, which callers still add as an entry.
                if (stream == null)
                {
                    return string.Empty;
                }

                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
