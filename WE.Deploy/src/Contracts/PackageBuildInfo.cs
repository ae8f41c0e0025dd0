/*
 * Carries a package's name, build number and raw XML as plain settable properties.
 */
using WE.Deploy.Actions;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Contracts
{
    public class PackageBuildInfo
    {
		public string Name { get; set; }
		public string BuildNumber { get; set; }
		public string RawXml { get; set; }
	}
}
