/*
 * Checks features of a configuration domain by getting a reader and handing the check to the
 * static FeatureControl. Each overload narrows its input: a domain supplies its DomainId, and a
 * domain id gets a reader from the configuration manager. The reader overloads call FeatureControl
 * directly.
 */
namespace PRIVITIA.Welfare.Common.Configuration {
	public class FeatureControlImpl : IFeatureControl {
		#region Private Fields
		private readonly IConfigurationManager _configurationManager;
		#endregion

		#region Constructors
		/// <summary>
		/// Without an argument, the shared ConfigurationManager.Instance is used.
		/// </summary>
		public FeatureControlImpl() : this(ConfigurationManager.Instance) {}
		public FeatureControlImpl(IConfigurationManager configurationManager) {
			_configurationManager = configurationManager;
		}
		#endregion
		
		#region IFeatureControl Members
		public bool HasFeature(IConfigurationDomain domain, string fid) {
			return HasFeature(domain.DomainId, fid);
		}
		public bool HasFeature(string domainId, string fid) {
			IConfigurationReader2 reader = _configurationManager.GetReader(domainId);
			return HasFeature(reader, domainId, fid);
		}
		/// <summary>
		/// Lets callers pass a reader they already hold, which skips the manager lookup.
		/// </summary>
		public bool HasFeature(IConfigurationReader2 reader, string domainId, string fid) {
			return FeatureControl.HasFeature(reader, domainId, fid);
		}
		public bool MissingFeature(IConfigurationDomain domain, string fid) {
			return MissingFeature(domain.DomainId, fid);
		}
		public bool MissingFeature(string domainId, string fid) {
			IConfigurationReader2 reader = _configurationManager.GetReader(domainId);
			return MissingFeature(reader, domainId, fid);
		}
		public bool MissingFeature(IConfigurationReader2 reader, string domainId, string fid) {
			return FeatureControl.MissingFeature(reader, domainId, fid);
		}
		#endregion
	}
}
