using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace WE.Deploy.Entities
{
    public static class ClassicVersion
    {
		public static bool MatchUpdateScript(string targetVersion, string currentVersion, string scriptVersion, MatchingState state)
		{
			VersionStruct target = Parse(targetVersion);
			VersionStruct current = Parse(currentVersion);
			VersionStruct script = Parse(scriptVersion);

			#region Versions have to be in correct range
			if (IsLessOrEqual(script, current) || IsGreater(script, target))
			{
				return false;
			}
			#endregion

			#region version revision mathcing
			if (script.Revision > 0)
			{
				// When versions are in sidetrack then versions must be equal in :
				// Major,Minor and Micro revision.
				// Otherwise script version is out of range and is not needed for update.
				if (!SameSideTrack(script, current) && !SameSideTrack(script, target))
				{
					return false;
				}
			}
			else
			{
				// If script is not in sidetrack then script must be from the other side track.
				// Ex. Database on sidetrack (Version = 12.0.2345.10) can't add script
				// with version = 12.0.0.3432 because script labels sidetrack environment as base version
				// so between script version and database version can happend other Hot-Fixes that we
				// don't know about.
				// In this casae will be created database rebase script that will rolback to base version 12.0.0.0
				// And then apply scripts of base version then on sidetrack version.

				// When Actual database version is in sidetrack and previous script wasn't in base version
				// then we have to rebase to base version. Typical scenario is when first script is version
				// 12.0.0.3432 and actual version is 12.0.2345.10
				if (!(state.PreviousScriptVersion.IsEmpty || state.PreviousScriptVersion.Revision <= 0) || (state.PreviousScriptVersion.IsEmpty && current.Revision > 0))
				{
					state.PreviousScriptVersion = script;
					state.RebaseVersion = script;
					return false;
				}
			}
			#endregion

			state.PreviousScriptVersion = script;
			return true;
		}

		private static bool SameSideTrack(VersionStruct v1, VersionStruct v2)
		{
			return ((v1.Major == v2.Major) && (v1.Minor == v2.Minor) && (v1.Micro == v2.Micro) && (v1.Revision > 0) && (v2.Revision > 0));
		}

		public class MatchingState
		{
			public VersionStruct PreviousScriptVersion;
			public VersionStruct RebaseVersion;
		}

		public struct VersionStruct
		{
			public int Major;
			public int Minor;
			public int Micro;
			public int Revision;

			public override string ToString()
			{
				string microString = Micro.ToString().PadLeft(3, '0');
				return String.Format("{0}.{1}.{2}.{3}", Major, Minor, microString, Revision);
			}

			public bool IsEmpty
			{
				get { return Major == 0 && Minor == 0 && Micro == 0 && Revision == 0; }
			}
		}

		public static string VersionNumberToString(int version, int revision = 0)
		{
			string versionNumber = version.ToString(CultureInfo.InvariantCulture);
			string micro = versionNumber.Substring(versionNumber.Length - 3);
			string minor = versionNumber.Substring(versionNumber.Length - 4, 1);
			string major = versionNumber.Substring(0, versionNumber.Length - 4);
			return String.Format("{0}.{1}.{2}.{3}", major, minor, micro, revision);
		}

		public static int LevelToInt(string levelStr)
		{
			if (string.IsNullOrEmpty(levelStr))
			{
				levelStr = "0";
			}

			int level;

			if (!int.TryParse(levelStr.Replace("_", ""), out level))
			{
				return 0;
			}

			return level;
		}

		public static string LevelToString(int levelInt)
		{
			return Normalize(levelInt.ToString());
		}

		public static string Normalize(string level)
		{
			if (level.Length == 9)
			{
				return level.Substring(0, 3) + "_" + level.Substring(3);
			}
			if (level.Length == 10 && !level.Contains("_"))
			{
				return level.Substring(0, 4) + "_" + level.Substring(4);
			}
			return level;
		}

		public static string LevelToPackageName(string levelStr)
		{
			if (!string.IsNullOrWhiteSpace(levelStr))
			{
				string retVal = string.Format("{0}.{1}", levelStr[0], levelStr[1]);
				int offset = levelStr.Length - 6;
				string micro = levelStr.Substring(offset, 3);
				string type = levelStr.Substring(offset + 3, 1);
				int majorMicro = Convert.ToInt32(levelStr.Substring(offset + 4, 2)) + 1;

				// Normal Version with format x.x.x00 is set as Major/Minor version eg. 10.1, 10.2, 13.1, ...
				if (micro.EndsWith("00"))
				{
					retVal = string.Format("{0}.{1}", retVal, micro[0]);

					// Is update added to botm types (FullVersion, Update)
					if (type.Equals("3"))
					{
						retVal = string.Format("{0} Update {1}", retVal, majorMicro);
					}
				}
				// Where Micro versions are set as Add-on to the main version eg. 13.1 Add-on 432
				else
				{
					retVal = retVal + " Add-on " + micro.TrimStart(new[] { '0' });
				}
				return retVal;
			}
			return String.Empty;
		}

		/// <summary>
		/// Check if levelStr metches pattern eg. 127_131000
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public static bool IsLevelFormatCorrect(string level)
		{
			// Package level (Eg. 127_131000) can have the010_999300 version only for special kinds of packages like WE.LICENSE.<LAND>.Installation (127_999300) matching pattern ^\d{3,4}_(\d{1}00[123]\d{2}|999300)$
			Regex pattern = new Regex(@"^\d{3,4}_(\d{1}00[123]\d{2}|999300)$");
			return pattern.IsMatch(level);
		}

		/// <summary>
		/// Check if levelStr is FullVersion.
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public static bool IsFullVersion(string level)
		{
			// Version of Levek (eg. 107_131310) is 131 (special code (999) is not matched)
			string version = level.Split('_')[1].Substring(3, 3);
			string micro = level.Split('_')[1].Substring(0, 3);
			// Reg pattern that matches only start of string followed by 2 digit
			Regex pattern = new Regex(@"^[12]\d{2}$");
			Match match = pattern.Match(version);
			return (match.Success && !micro.Equals("999"));
		}

		/// <summary>
		/// Check if levelStr is Update(i.e. PCC Update SR4 2_982420 = Version 131, 3_982420).
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public static bool IsUpdateVersion(string level)
		{
			// Version of Level (eg 107_131310) is 131 (special code (999) is not matched)
			string version = level.Split('_')[1].Substring(3, 3);
			string micro = level.Split('_')[1].Substring(0, 3);
			// Reg pattern that matches only start of  string followed by 2 digit (x23)
			Regex pattern = new Regex(@"^3\d{2}$");
			Match match = pattern.Match(version);
			return (match.Success && !micro.Equals("999"));
		}

		public static VersionStruct Parse(string v)
		{
			string[] values = (v.IndexOf('_') >= 0) ? v.Split('_') : v.Split('.');

			return new VersionStruct
			{
				Major = values.Length > 0 ? Convert.ToInt32(values[0]) : 0,
				Minor = values.Length > 1 ? Convert.ToInt32(values[1]) : 0,
				Micro = values.Length > 2 ? Convert.ToInt32(values[2]) : 0,
				Revision = values.Length > 3 ? Convert.ToInt32(values[3]) : 0
			};
		}

		public static bool IsGreater(string v1String, string v2String)
		{
			var v1 = Parse(v1String);
			var v2 = Parse(v2String);
			return IsGreater(v1, v2);
		}

		public static bool IsGreater(VersionStruct v1, VersionStruct v2)
		{
			return (v1.Major > v2.Major
				|| (v1.Major == v2.Major && v1.Minor > v2.Minor)
				|| (v1.Major == v2.Major && v1.Minor == v2.Minor && v1.Micro > v2.Micro)
				|| (v1.Major == v2.Major && v1.Minor == v2.Minor && v1.Micro == v2.Micro && v1.Revision > v2.Revision));
		}

		public static bool IsLess(string v1String, string v2String)
		{
			var v1 = Parse(v1String);
			var v2 = Parse(v2String);

			return IsLess(v1, v2);
		}

		public static bool IsLess(VersionStruct v1, VersionStruct v2)
		{
			return (v1.Major < v2.Major
				|| (v1.Major == v2.Major && v1.Minor < v2.Minor)
				|| (v1.Major == v2.Major && v1.Minor == v2.Minor && v1.Micro < v2.Micro)
				|| (v1.Major == v2.Major && v1.Minor == v2.Minor && v1.Micro == v2.Micro && v1.Revision < v2.Revision));
		}

		public static bool IsLessOrEqual(string v1String, string v2String)
		{
			var v1 = Parse(v1String);
			var v2 = Parse(v2String);

			return IsLessOrEqual(v1, v2);
		}

		public static bool IsLessOrEqual(VersionStruct v1, VersionStruct v2)
		{
			return (v1.Major < v2.Major
				|| (v1.Major == v2.Major && v1.Minor < v2.Minor)
				|| (v1.Major == v2.Major && v1.Minor == v2.Minor && v1.Micro < v2.Micro)
				|| (v1.Major == v2.Major && v1.Minor == v2.Minor && v1.Micro == v2.Micro && !(v1.Revision > v2.Revision)));
		}
	}
}
