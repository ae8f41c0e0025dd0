/*
 * A data contract that carries one boolean flag named Dolog.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.V1
{
	#region Using Directives

	using System.Runtime.Serialization;

	#endregion

	[DataContract]
	public class DoLog
	{
		[DataMember]
		public bool Dolog { get; set; }

		public DoLog()
		{
		}
	}
}
