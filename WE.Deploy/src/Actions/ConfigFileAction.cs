/*
 * Turns each *.sample file at the top level of a directory into its real config file. Each file is
 * loaded as XML, the text of every leaf element under root Configuration elements is expanded
 * through VariableAction, and the result is saved under the name without .sample. Existing target
 * files and local.config.sample are skipped, so earlier output is never overwritten.
 */
using System;
using System.IO;
using System.Xml.Linq;
using PRIVITIA.Welfare.Common;
using WE.Deploy.DAL;

namespace WE.Deploy.Actions
{
    public class ConfigFileAction
	{
		private readonly VariableAction _variableAction;
		public ConfigFileAction(IEnvironmentConfigRepository environmentConfigRepository)
		{
			_variableAction = new VariableAction(environmentConfigRepository);
		}

		public void ExpandConfigSamples(string directory)
		{
			foreach (var sampleFile in Directory.EnumerateFiles(directory, "*.sample"))
			{
				var actualFile = StringUtil.Replace(sampleFile, ".sample", string.Empty, StringComparison.InvariantCultureIgnoreCase);
				if (Path.GetFileName(sampleFile).ToLower() != "local.config.sample" && !File.Exists(actualFile))
				{
					Expand(sampleFile, actualFile);
				}
			}
		}

		private void Expand(string inputPath, string outputPath)
		{
			XDocument document;
			using (var stream = File.OpenRead(inputPath))
			{
				document = XDocument.Load(stream);
			}
			Expand(document);
			using (var stream = File.Open(outputPath, FileMode.Create))
			{
				document.Save(stream);
			}
		}

		private void Expand(XContainer document)
		{
			// Only elements named exactly Configuration at the document root are expanded; a file
			// with any other root is saved unchanged.
			foreach (var rootNode in document.Elements("Configuration"))
			{
				ExpandNode(rootNode);
			}
		}

		private void ExpandNode(XElement element)
		{
			// Leaf elements get their text expanded, while elements with children recurse, so text
			// lying beside child elements is left as is.
			if (!element.HasElements)
			{
				element.Value = _variableAction.Expand(element.Value, true);
				return;
			}
			foreach (var childElement in element.Elements())
			{
				ExpandNode(childElement);
			}
		}
    }
}
