using System;

namespace WE.Api.Common.Exceptions
{
    /// <summary>Represents an <see cref="Exception" /> when specified feature is not enabled.</summary>
    public class FeatureNotEnabledException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureNotEnabledException" /> class.
        /// </summary>
        /// <param name="featureId">The feature Id.</param>
        public FeatureNotEnabledException(string featureId) : base($"This feature is not enabled. Feature ID: {featureId}")
        {
            FeatureId = featureId;
        }

        /// <summary>Gets the feature identifier.</summary>
        public string FeatureId { get; }
    }
}
