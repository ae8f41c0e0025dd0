/*
 * Activation outcome: a success flag and an application key.
 */
namespace WE.Deploy.Entities
{
	public class TenantActivation
	{
		public bool Success { get; set; }
		public string ApplicationKey { get; set; }
	}
}
