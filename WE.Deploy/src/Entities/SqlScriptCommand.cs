/*
 * Description of a SQL script run, set once at construction: its path, named parameters and error
 * handling; the path-only constructor gives empty parameters and Abort.
 */
using System.Collections.Generic;

namespace WE.Deploy.Entities
{
	public class SqlScriptCommand
	{
		public enum SeverityType
		{
			/// <summary>
			/// Abort is 0, so it is also the enum's default value.
			/// </summary>
			Abort = 0,
			Ignore = 1,
			IgnoreDuplicates = 2
		}

		public string ScriptPath { get; }

		public Dictionary<string, string> Parameters { get; }

		public SeverityType ErrorSeverity { get; }

		public SqlScriptCommand(string scriptPath) : this(scriptPath, new Dictionary<string, string>(), SqlScriptCommand.SeverityType.Abort)
		{
		}

		public SqlScriptCommand(string sciptPath, Dictionary<string, string> parameters, SeverityType errorSeverity)
		{
			this.ScriptPath = sciptPath;
			this.Parameters = parameters;
			this.ErrorSeverity = errorSeverity;
		}
	}
}
