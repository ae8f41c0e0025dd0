/*
 * Reports licence failures; it does not derive from DeployException, so catching that base does
 * not catch it.
 */
using System;

namespace WE.Deploy.Entities
{
	[Serializable]
	public class LicenseException : Exception
	{
		/// <summary>
		/// Both constructors leave this false, so whoever throws must set it.
		/// </summary>
		public bool LicenseNotFound { get; set; }

		public LicenseException(string message) : base(message)
		{
		}

		public LicenseException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
