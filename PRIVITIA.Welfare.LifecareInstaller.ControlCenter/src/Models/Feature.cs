using System;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// A feature.
    /// </summary>
    public class Feature
    {
        /// <summary>
        /// The feature identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Name of the feature.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The deature description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The system the feature represents.
        /// </summary>
        public string System { get; set; }

        /// <summary>
        /// Whether or not the feature is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The uri to the document with which the feature can be changed.
        /// </summary>
        public Uri Uri { get; set; }
    }

}
