using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WE.Deploy.DAL
{
	/// <summary>
	///     Compare two file names when sorting, using the part of each name that starts at its first digit.
	///     File names without a digit are compared as a whole.
	/// </summary>
	class PrmFileNameComparer : IComparer<string>
	{
		public int Compare(string x, string y)
		{
			var xReal = x ?? string.Empty;
			var yReal = y ?? string.Empty;

			var xMatches = Regex.Matches(xReal, @"(\d.*)", RegexOptions.Singleline);
			if ( xMatches.Count == 1 )
			{
				xReal = xMatches[0].Value;
			}

			var yMatches = Regex.Matches(yReal, @"(\d.*)", RegexOptions.Singleline);
			if ( yMatches.Count == 1 )
			{
				yReal = yMatches[0].Value;
			}

			return string.Compare(xReal, yReal);
		}
	}
}
