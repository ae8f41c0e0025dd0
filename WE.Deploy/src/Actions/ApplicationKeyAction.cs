using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.Json;
using System.Xml;

namespace WE.Deploy.Actions
{
	/// <summary>
	/// This action reads the ApplicationKey from the physical path of the application.
	/// First it tries to read from appsettings.json.
	/// If not found it tries to find it in a XML config file which is an older format.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class ApplicationKeyAction
	{
		public static string GetApplicationKey(string physicalPath, string executablePath = "")
		{
			var appSettingsPath = Path.Combine(physicalPath, "appsettings.json");
			if (File.Exists(appSettingsPath))
			{
				return GetApplicationKeyFromAppSettingsFile(appSettingsPath);
			}

			var xmlConfigPath = Path.Combine(physicalPath, "Web.config");
			if (File.Exists(xmlConfigPath))
			{
				return GetApplicationKeyFromXmlConfig(xmlConfigPath);
			}
				
			xmlConfigPath = $"{executablePath}.config";
			if (File.Exists(xmlConfigPath))
			{
				return GetApplicationKeyFromXmlConfig(xmlConfigPath);
			}

			return null; // could not find app setting - not automated deployment
		}

		private static string GetApplicationKeyFromAppSettingsFile(string appSettingsPath)
		{
			using var jsonDocument = JsonDocument.Parse(File.ReadAllText(appSettingsPath));
			if (jsonDocument.RootElement.TryGetProperty("ApplicationKey", out var value))
			{
				return value.ToString();
			}
			return null;
		}

		private static string GetApplicationKeyFromXmlConfig(string xmlConfigPath)
		{
			var document = new XmlDocument();
			document.Load(xmlConfigPath);
			return document.SelectSingleNode("/configuration/appSettings/add[@key='ApplicationKey']")?.Attributes?["value"]?.Value;
		}
	}
}
