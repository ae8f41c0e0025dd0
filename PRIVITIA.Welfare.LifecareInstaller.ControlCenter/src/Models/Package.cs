namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// Represents a package.
    /// </summary>
    public class Package
    {
        /// <summary>
        /// Default cosntructor.
        /// </summary>
        public Package()
        {
            Name = string.Empty;
        }

        /// <summary>
        /// Represents a package name.
        /// </summary>
        public string Name { get; set; }
    }
}
