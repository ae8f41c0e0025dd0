/*
 * Holds fixed connection settings set once by the constructor: an address, user name, password and
 * optional repository, which is null when omitted.
 */
namespace WE.Deploy.DAL
{
	public class ArtifactoryConfiguration : IArtifactoryConfiguration
	{
		public ArtifactoryConfiguration(string uri, string userName, string password, string repository = null)
		{
			this.Uri = uri;
			this.UserName = userName;
			this.Password = password;
			this.Repository = repository;
		}

		public string Uri { get;}

		public string UserName { get; }

		public string Password { get; }

		public string Repository { get; }
	}
}
