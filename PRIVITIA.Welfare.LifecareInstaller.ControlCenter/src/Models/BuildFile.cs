namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// Represents a build file.
    /// </summary>
    public class BuildFile
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BuildFile()
        {
            File = string.Empty;
            Source = string.Empty;
        }

        /// <summary>
        /// File name.
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// File source.
        /// </summary>
        public string Source { get; set; }

    }
}
