using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using configurationValue = PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Writes change sets to a file as a meta script that <see cref="CommandProcessor"/> imports again:
	/// values as "AddValue|state|culture|key|value", meta keys as "AddMetaKey|key|type|binding|Local or Global|realm".
	/// The file is written in the encoding the import reads (Encoding.Default).
	/// </summary>
	public class ExportFile
	{
		private string _fileName;

		public ExportFile(string fileName)
		{
			_fileName = fileName;
		}

		public MetaServiceResult WriteConfigurationStateList(StateList<configurationValue> values)
		{
			List<string> lines = new List<string>();
			foreach (configurationValue value in values)
				lines.Add(string.Join("|", "AddValue", value.State.ToString(), value.Culture, value.Key, value.Value));
			return Write(lines);
		}

		public MetaServiceResult WriteMetaStateList(StateList<MetaKey> metaKeys)
		{
			List<string> lines = new List<string>();
			foreach (MetaKey metaKey in metaKeys)
				lines.Add(MetaKeyLine(metaKey));
			return Write(lines);
		}

		/// <summary>The script line that adds the meta key: "AddMetaKey|key|type|binding|Local or Global|realm".</summary>
		public static string MetaKeyLine(MetaKey metaKey)
		{
			return string.Join("|", "AddMetaKey", metaKey.Key, metaKey.Type.ToString(), metaKey.Binding.ToString(),
				metaKey.HasCulture ? "Local" : "Global", metaKey.ValueRealm.ToString());
		}

		private MetaServiceResult Write(List<string> lines)
		{
			try
			{
				File.WriteAllLines(_fileName, lines, Encoding.Default);
				return new MetaServiceResult(MetaServiceResultCode.Success) { Text = lines.Count + " line(s) written to " + _fileName };
			}
			catch (Exception ex)
			{
				return new MetaServiceResult(MetaServiceResultCode.Failure) { Text = ex.Message };
			}
		}
	}
}
