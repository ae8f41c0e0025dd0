/*
 * Rewrites appsettings.json in a directory by passing each top-level string value through
 * VariableAction expansion. It then adds a DeployRoles property and saves the file unindented.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WE.Deploy.DAL;

namespace WE.Deploy.Actions
{
    public class AppSettingsAction
	{
		private readonly string _roles;
		private readonly VariableAction _variableAction;
		public AppSettingsAction(IEnvironmentConfigRepository environmentConfigRepository)
		{
			_variableAction = new VariableAction(environmentConfigRepository);
			// The roles are captured once at construction: ["Web","Batch"] becomes "Web,Batch".
			_roles = string.Join(",", environmentConfigRepository.Roles);
		}

		public void ExpandAppSettings(string directory)
		{
			var appSettingsPath = Path.Combine(directory, "appsettings.json");
			if (File.Exists(appSettingsPath))
			{
				var document = JObject.Parse(File.ReadAllText(appSettingsPath));
				Expand(document);
				var output = JsonConvert.SerializeObject(document, Formatting.None);
				File.WriteAllText(appSettingsPath, output);
			}
		}

		public void Expand(JObject appSettingsJsonObj)
		{
			// Only direct properties of the root are visited; nested objects, arrays and
			// non-string values are left untouched.
			foreach (var property in ((JToken)appSettingsJsonObj).Children().OfType<JProperty>())
			{
				if (property.Value.Type == JTokenType.String)
				{
					property.Value = _variableAction.Expand(property.Value.ToString(), true);
				}
			}
			AddDeployInformation(appSettingsJsonObj);
		}

		private void AddDeployInformation(dynamic appSettingsJsonObj)
		{
			// Through dynamic, this sets or replaces a root property named DeployRoles. Because it
			// runs after expansion, the roles text itself is never expanded.
			appSettingsJsonObj.DeployRoles = _roles;
		}
    }
}
