/*
 * Option set for an install run: all four Install flags and Force start false, and Domain starts
 * as the AllDomains constant, so callers set only what they need.
 */
namespace WE.Installation
{
    public class InstallParameters
    {
        public const string AllDomains = @"@AllDomains";
        public bool InstallViews { get; set; }
        public bool InstallTss { get; set; }
        public bool InstallMeta { get; set; }
        public bool InstallReports { get; set; }
        public bool Force { get; set; }
        public string Domain { get; set; }

        public InstallParameters()
        {
            InstallViews = false;
            InstallTss = false;
            InstallMeta = false;
            InstallReports = false;
            Force = false;
            Domain = AllDomains;
        }
    }
}
