/*
 * Holds a package's name, build number, version and comment as plain settable properties.
 */
namespace WE.Deploy.Contracts
{
    public class ImportPackageInfo
	{
		public string Name
		{
			get;
			set;
		}

		public string BuildNumber
		{
			get;
			set;
		}

		public string Version
		{
			get;
			set;
		}

		public string Comment
		{
			get;
			set;
		}
	}
}
