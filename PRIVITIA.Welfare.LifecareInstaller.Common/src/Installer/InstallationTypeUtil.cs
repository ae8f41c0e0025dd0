/*
 * Converts an InstallationType flag set to a comma-separated list of flag names and back. ToString
 * checks eight named flags in a fixed order and joins the ones that are set. FromString splits the
 * input with SplitParameter, parses each part case-insensitively and ORs the parts together, so a
 * round trip keeps the same flags.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
	public static class InstallationTypeUtil
	{
		public static string ToString(InstallationType installationType)
		{
			// The order of the checks below fixes the order of names in the result. If none of the
			// checked flags is set, the result is an empty string.
			var strings = new List<string>();

			if (installationType.HasFlag(InstallationType.Misc))
			{
				strings.Add(InstallationType.Misc.ToString());
			}
			if (installationType.HasFlag(InstallationType.RunDbScripts))
			{
				strings.Add(InstallationType.RunDbScripts.ToString());
			}
			if (installationType.HasFlag(InstallationType.RunMetaScripts))
			{
				strings.Add(InstallationType.RunMetaScripts.ToString());
			}
			if (installationType.HasFlag(InstallationType.RunImpScripts))
			{
				strings.Add(InstallationType.RunImpScripts.ToString());
			}
			if (installationType.HasFlag(InstallationType.CreateDomain))
			{
				strings.Add(InstallationType.CreateDomain.ToString());
			}
			if (installationType.HasFlag(InstallationType.UpdateWebApplications))
			{
				strings.Add(InstallationType.UpdateWebApplications.ToString());
			}
			if (installationType.HasFlag(InstallationType.UpdateServerBinaries))
			{
				strings.Add(InstallationType.UpdateServerBinaries.ToString());
			}
			if (installationType.HasFlag(InstallationType.UpdateClientBinaries))
			{
				strings.Add(InstallationType.UpdateClientBinaries.ToString());
			}

			return string.Join(",", strings);
		}

		public static InstallationType FromString(string installationTypeStr)
		{
			var installationType = InstallationType.None;

			// If the split yields no parts, the result stays None.
			var installationTypeStrs = installationTypeStr.SplitParameter();

			foreach (var str in installationTypeStrs)
			{
				try
				{
					var type = (InstallationType) Enum.Parse(typeof (InstallationType), str, true);
					installationType |= type;
				}
				catch (Exception e)
				{
					// Any part that does not parse stops the whole conversion, and the message
					// names that part.
					throw new Exception(string.Format("Unknown installation type {0}", str), e);
				}
			}

			return installationType;
		}
	}
}
