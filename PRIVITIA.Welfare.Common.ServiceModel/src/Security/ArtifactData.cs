/*
 * A data contract for the header that the inspector requires on every call. It carries the active
 * role id, the UI culture name and the security artifact.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	#region Using Directives

	using System.Runtime.Serialization;

	#endregion

	/// <summary>
	/// Most detailed of all fields passed in header on every call to external domain.
	/// Contains most general data such as active user and security artifact.
	/// </summary>
	[DataContract]
	public class ArtifactData
	{
		[DataMember]
		public string ActiveRoleId { get; set; }

		[DataMember]
		public string UICulture { get; set; }

		[DataMember]
		public string Artifact { get; set; }

		public ArtifactData()
		{
		}
	}
}
