using CALDELIO.Deploy.Actions;
using CALDELIO.Deploy.DAL;
using CALDELIO.Deploy.Entities;

namespace CALDELIO.Deploy.Contracts
{
    public class PackageBuildInfo
    {
		public string Name { get; set; }
		public string BuildNumber { get; set; }
		public string RawXml { get; set; }
	}
}
