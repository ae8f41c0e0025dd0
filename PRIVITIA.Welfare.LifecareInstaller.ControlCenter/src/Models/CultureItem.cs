using System.Globalization;
using PRIVITIA.Welfare.Common.Meta;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// Represents a culture.
    /// </summary>
    public class CultureItem
    {
        /// <summary>
        /// User friendly name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Culture.
        /// </summary>
        public CultureInfo Culture { get; set; }

        /// <summary>
        /// Value containing the information for this culture's module.
        /// </summary>
        public ValueFilter ValueFilter { get; set; }
    }
}
