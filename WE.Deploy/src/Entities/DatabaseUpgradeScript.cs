/*
 * Represents an upgrade script as its file name plus a dotted version parsed from that name, and
 * orders scripts by that version.
 */
using System;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common;

namespace WE.Deploy.Entities
{
	public class DatabaseUpgradeScript : IComparable
	{
		public string Version { get; set; }
		public string ScriptName { get; set; }

		/// <summary>
		/// Matches prefix, kind (up, e or v), a 5–6 digit version, an optional "_revision" and
		/// ".prm". Only the exact subsystem "CSI" allows the CSI prefix in place of KQ0.
		/// </summary>
		public static Regex GetScriptNamePattern(string subSystem)
		{
			return subSystem == "CSI"
				? new Regex(@"^(CSI|FTB|KI0|KIF|KJ1|LD0|PCC)(up|e|v)(\d{5,6})(_\d+)?\.prm$", RegexOptions.IgnoreCase)
				: new Regex(@"^(KQ0|FTB|KI0|KIF|KJ1|LD0|PCC)(up|e|v)(\d{5,6})(_\d+)?\.prm$", RegexOptions.IgnoreCase);
		}

		public DatabaseUpgradeScript(string version, string scriptName)
		{
			Version = version;
			ScriptName = scriptName;
		}

		public DatabaseUpgradeScript(Match match)
		{
			var revisionString = match.Groups[4].Value.IsNullOrEmpty() ? string.Empty : match.Groups[4].Value.Substring(1);
			int revision = revisionString.IsNullOrEmpty() ? 0 : int.Parse(revisionString);
			if (revision > 0 && revisionString.Length != 3)
			{
				throw new DeployPackageException("Database update for sidetrack needs 3 digit revision number: " + match.Value);
			}
			Version = ClassicVersion.VersionNumberToString(int.Parse(match.Groups[3].Value), revision);
			ScriptName = match.Value;
		}

		public int CompareTo(object obj)
		{
			var script = obj as DatabaseUpgradeScript;
			if (Version.IsNullOrEmpty() || script == null || script.Version.IsNullOrEmpty())
			{
				throw new Exception("Version can't be null or empty!");
			}
			var thisVersion = Version.Split('.');
			var that = script.Version.Split('.');
			var thisSortKey = thisVersion[0].PadLeft(2, '0') + thisVersion[1] + thisVersion[2] + thisVersion[3].PadLeft(3, '0');
			var thatSortKey = that[0].PadLeft(2, '0') + that[1] + that[2] + that[3].PadLeft(3, '0');
			return String.Compare(thisSortKey, thatSortKey, StringComparison.Ordinal);
		}
	}
}
