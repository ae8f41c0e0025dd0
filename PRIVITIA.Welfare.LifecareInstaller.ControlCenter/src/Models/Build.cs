namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// Represents a build.
    /// </summary>
    public class Build
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Build()
        {
            PackageName = string.Empty;
            BuildName = string.Empty;
        }

        /// <summary>
        /// Represents the package name.
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// Represents the build name.
        /// </summary>
        public string BuildName { get; set; }
    }
}
