using System.Globalization;
using System.Threading;

namespace PRIVITIA.Welfare.Common.Configuration
{
	/// <summary>
	/// Class that allows to read a value from tan specific domain.
	/// Example of use: AutoConfigurationConverter derived classes.
	/// </summary>
	public class ConfigurationDomainReader : ConfigurationReader
	{
		/// <summary>
		/// Creates an instance of the ConfigurationDomainReader class starting with the values for the specified thread's current culture.
		/// </summary>
		/// <param name="domain">Domain where the configuration values are</param>
		public ConfigurationDomainReader(IConfigurationDomain domain)
			: this(domain, Thread.CurrentThread.CurrentUICulture)
		{
		}

		/// <summary>
		/// Creates an instance of the ConfigurationDomainReader class starting with the values for the specified thread's current culture.
		/// </summary>
		/// <param name="domain">Domain where the configuration values are</param>
		/// <param name="uICulture">The culture that is being used</param>
		public ConfigurationDomainReader(IConfigurationDomain domain, CultureInfo uICulture)
			: this(domain, uICulture, ConfigurationManager.ConfigurationRootFactory)
		{
		}

		/// <summary>
		/// Creates an instance of the ConfigurationDomainReader class using the specified configuration root factory's culture.
		/// </summary>
		/// <param name="domain">Domain where the configuration values are</param>
		/// <param name="rootFactory">Configuration root that is being used</param>
		public ConfigurationDomainReader(IConfigurationDomain domain, IConfigurationRootFactory rootFactory)
			: this(domain, Thread.CurrentThread.CurrentUICulture, rootFactory)
		{
		}

		/// <summary>
		/// Creates an instance of the ConfigurationDomainReader class using the specified configuration root factory.
		/// </summary>
		/// <param name="domain">Domain where the configuration values are</param>
		/// <param name="uICulture">The culture that is being used</param>
		/// <param name="rootFactory">Configuration root that is being used</param>
		public ConfigurationDomainReader(IConfigurationDomain domain, CultureInfo uICulture, IConfigurationRootFactory rootFactory)
			: this(domain, uICulture, rootFactory.GetConfigurationRoot(domain, uICulture, false), new VersionReader())
		{
		}

		/// <summary>
		/// Creates an instance of the ConfigurationDomainReader class with the specified configuration domain's culture, root and version reader.
		/// </summary>
		/// <param name="domain">Domain where the configuration values are</param>
		/// <param name="uICulture">The culture that is being used</param>
		/// <param name="root">Configuration root that is being used</param>
		/// <param name="versionReader">Version reader that is being used</param>
		public ConfigurationDomainReader(IConfigurationDomain domain, CultureInfo uICulture, IConfigurationRoot root, IVersionReader versionReader)
			: base(domain, uICulture, root, versionReader)
		{
		}
	}
}
