using System.Linq;

namespace PRIVITIA.Welfare.Titan.Util
{
	public static class StringUtil
	{
		/// <summary>
		/// Reads comma separated id fields from string.
		/// Example: a string "ssn=...+hsaId=randomHSA" representing object attributes will return "randomHSA" on GetPart("hsaId", 0)   
		/// </summary>
		/// <param name="csvKeyValueString">A string in keyvalue+keyvalue...,keyvalue+keyvalue
		/// (i.e. SamAccountName=...+CommonName(CN)=...,DistinguishedName=...)
		/// </param>
		/// <param name="part">part is a SamAccountName, CommonName(CN) or DistinguishedName</param>
		/// <param name="index">index is an optional index to list the string numbered from 0 belonging to same user ,i.e. hsaId numbers </param>
		/// <returns></returns>
		public static string GetPart(this string csvKeyValueString, string part, int index = 0)
		{
			int currentIdIndex = 0;
			foreach (var lookupValue in csvKeyValueString.Split(','))
			{
				foreach (var keyValueString in lookupValue.Split('+').Where(s => s != null && s.Trim().StartsWith(part + "=")))
				{
					if (currentIdIndex == index)
					{
						return keyValueString.Trim().Substring(part.Length + 1);
					}

					currentIdIndex++;
				}
			}

			return null;
		}
	}
}
