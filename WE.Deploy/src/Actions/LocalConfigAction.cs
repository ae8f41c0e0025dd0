/*
 * local.config holds an application's settings as <add key="..." value="..."/> elements. A
 * shipped local.config.sample (or any *.config.sample) is expanded into its config file with the
 * environment's variables; AddVersion records the deployed version in local.config.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    /// <summary>
    /// The two public methods split the work: ExpandLocalConfigSample or Expand creates the file
    /// from a sample, and AddVersion later edits the file in place.
    /// </summary>
    public class LocalConfigAction
    {
        public const string LocalConfigName = "local.config";
        private const string SampleExtension = ".sample";

        private readonly VariableAction _variableAction;

        public LocalConfigAction(IEnvironmentConfigRepository environmentConfigRepository)
        {
            _variableAction = new VariableAction(environmentConfigRepository);
        }

        /// <summary>
        /// Only local.config.sample in the given directory is handled here, while Expand accepts
        /// any input and output pair. When the sample is absent nothing is written, and an existing
        /// local.config is left untouched.
        /// </summary>
        public void ExpandLocalConfigSample(string directory)
        {
            var samplePath = Path.Combine(directory, LocalConfigName + SampleExtension);
            if (File.Exists(samplePath))
            {
                Expand(samplePath, Path.Combine(directory, LocalConfigName));
            }
        }

        /// <summary>
        /// Every attribute named value on any element is rewritten, not only those on add elements.
        /// With keepUnknown true, a reference the environment lacks stays as [Name] instead of
        /// throwing. The whole file is loaded before saving, so outputPath may equal inputPath.
        /// </summary>
        public void Expand(string inputPath, string outputPath)
        {
            var document = XDocument.Load(inputPath);
            foreach (var value in document.Descendants().Attributes("value"))
            {
                value.Value = _variableAction.Expand(value.Value, true);
            }
            document.Save(outputPath);
        }

        public void AddVersion(IisAppConfig appConfig)
        {
            var path = Path.Combine(appConfig.PhysicalPath, LocalConfigName);
            // Version wins over BuildId; for example, an empty Version and a BuildId of 1234 give
            // 1234. When both are empty, the method returns without writing.
            var version = string.IsNullOrEmpty(appConfig.Version) ? appConfig.BuildId : appConfig.Version;
            if (!File.Exists(path) || string.IsNullOrEmpty(version))
            {
                return;
            }

            var document = XDocument.Load(path);
            // Takes the first add element anywhere in the document whose key is exactly Version.
            // The comparison is ordinal, so an entry keyed version does not match and another
            // entry is added.
            var entry = document.Descendants("add").FirstOrDefault(e => (string)e.Attribute("key") == "Version");
            if (entry == null)
            {
                // The new entry goes under a direct appSettings child of the root when there is
                // one, and otherwise directly under the root.
                entry = new XElement("add", new XAttribute("key", "Version"));
                (document.Root.Element("appSettings") ?? document.Root).Add(entry);
            }
            // SetAttributeValue overwrites an existing value, so a redeploy replaces the recorded
            // version rather than adding another.
            entry.SetAttributeValue("value", version);
            document.Save(path);
        }
    }
}
