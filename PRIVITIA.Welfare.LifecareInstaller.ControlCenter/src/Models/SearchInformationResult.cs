using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class SearchInformationResult
    {
        /// <summary>
        /// List of hosts in the search result
        /// </summary>
        public IEnumerable<string> Hosts { get; set; }

        /// <summary>
        /// List of log levels in the search result
        /// </summary>
        public IEnumerable<string> LogLevels { get; set; }

        /// <summary>
        /// List of sources in the search result
        /// </summary>
        public IEnumerable<string> Sources { get; set; }

        /// <summary>
        /// List of application keys in the search result
        /// </summary>
        public IEnumerable<string> ApplicationKeys { get; set; }
    }
}
