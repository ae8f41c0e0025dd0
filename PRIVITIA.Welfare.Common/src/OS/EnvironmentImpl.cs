/*
 * Reads environment variables and the operating-system version through IEnvironment so that tests
 * can replace them.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System;

    /// <summary>
    /// Implementation of <see cref="IEnvironment"/> that calls the <see cref="Environment"/> class.
    /// </summary>
    public class EnvironmentImpl : IEnvironment
    {
        #region IEnvironment Members

        /// <summary>
        /// See <see cref="Environment.GetEnvironmentVariable(string)"/>.
        /// </summary>
        public string GetEnvironmentVariable(string name)
        {
            return Environment.GetEnvironmentVariable(name);
        }

        /// <summary>
        /// See <see cref="Environment.OSVersion"/>.
        /// </summary>
        public Version OsVersion
        {
            get
            {
                Version v = Environment.OSVersion.Version;
                // Only Major and Minor are kept, so Build and Revision of the result are -1. For
                // example, 6.3.9600.0 becomes 6.3, and comparisons see only the major and minor
                // numbers.
                return new Version(v.Major, v.Minor);
            }
        }

        #endregion
    }
}
