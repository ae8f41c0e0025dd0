/*
 * Builds and reads TSS user data held as section to key to value dictionaries. AddDataItem fills
 * such maps, and IsUnusable judges an account from its "Object" and "Logon" sections by the
 * disabled flag, the activation and expiry window, and the days since the last logon. Timestamps
 * are parsed from fixed-width digit strings.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
	public class TssHandlerHelper
	{
		public static Dictionary<string, Dictionary<string, string>> AddDataItem(string section, string key, string value, Dictionary<string, Dictionary<string, string>> dataItems)
		{
			if (dataItems == null)
			{
				dataItems = new Dictionary<string, Dictionary<string, string>>();
			}
			Dictionary<string, string> keyValuePairs;
			// A missing section gets a new inner map; an existing key in that section is
			// overwritten rather than duplicated.
			if (!dataItems.TryGetValue(section, out keyValuePairs))
			{
				keyValuePairs = new Dictionary<string, string>();
			}
			keyValuePairs[key] = value;
			dataItems[section] = keyValuePairs;
			return dataItems;
		}

		public static bool IsUnusable(Dictionary<string, Dictionary<string, string>> userData, int maxNoLogonPeriod, DateTime now)
		{
			return IsDisabled(userData) || IsExpired(userData, now) || ToLongSinceLogon(userData, maxNoLogonPeriod, now);
		}

		private static bool ToLongSinceLogon(Dictionary<string, Dictionary<string, string>> userData, int maxNoLogonPeriod, DateTime now)
		{
			if (!userData.ContainsKey("Logon"))
			{
				return false;
			}
			if (!userData["Logon"].ContainsKey("LastLogonTime"))
			{
				return false;
			}
			// A missing section or key counts as a recent logon. Example: a last logon 40 days
			// before now with maxNoLogonPeriod 30 gives 40 > 30, so this returns true.
			return (now - CreateDateTime(userData["Logon"]["LastLogonTime"])).TotalDays > maxNoLogonPeriod;
		}

		public static bool IsExpired(Dictionary<string, Dictionary<string, string>> userData, DateTime now)
		{
			if (!userData.ContainsKey("Object"))
			{
				return false;
			}
			DateTime expirationDate = DateTime.MaxValue;
			DateTime activationDate = DateTime.MinValue; // If no activationDate is found, assume they are always active
			if (userData["Object"].ContainsKey("STime"))
			{
				activationDate = CreateDateTime(userData["Object"]["STime"]);
			}
			if (userData["Object"].ContainsKey("ETime"))
			{
				expirationDate = CreateDateTime(userData["Object"]["ETime"]);
			}
			// Without STime or ETime the window is open on that side; an unparsable STime becomes
			// MaxValue, which makes the account count as not yet active.
			return now < activationDate || expirationDate < now;
		}

		public static string GetAdUser(Dictionary<string, Dictionary<string, string>> userData)
		{
			if (!userData.ContainsKey("IdpData"))
			{
				return string.Empty;
			}
			if (!userData["IdpData"].ContainsKey("AdUser"))
			{
				return string.Empty;
			}
			return userData["IdpData"]["AdUser"];
		}

		private static bool IsDisabled(Dictionary<string, Dictionary<string, string>> userData)
		{
			return userData.ContainsKey("Object") && userData["Object"].ContainsKey("Disabled") && userData["Object"]["Disabled"].Equals("1");
		}

		private static DateTime CreateDateTime(string tssDateTime)
		{
			int year, month, day, hour, minute, second;
			// Positions 0-3 hold the year, 4-5 the month, 6-7 the day, 8-9 the hour, 10-11 the
			// minute and 12-13 the second; a string shorter than 14 characters makes Substring
			// throw instead of returning MaxValue.
			if (!int.TryParse(tssDateTime.Substring(0, 4), out year) || !int.TryParse(tssDateTime.Substring(4, 2), out month) || !int.TryParse(tssDateTime.Substring(6, 2), out day) || !int.TryParse(tssDateTime.Substring(8, 2), out hour) || !int.TryParse(tssDateTime.Substring(10, 2), out minute) || !int.TryParse(tssDateTime.Substring(12, 2), out second))
			{
				return DateTime.MaxValue;
			}
			if (year == 0) // Allow 0 as minimum year, since .Net only supports from year 1
			{
				year++;
			}
			return new DateTime(year, month, day, hour, minute, second);
		}
	}
}
