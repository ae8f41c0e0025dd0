using System;
namespace PRIVITIA.Welfare.Common.Configuration
{
	/// <summary>
	/// This attribute is used to define the configuration application key for the assembly.
	/// Only a single instance of this attribute is allowed per assembly.
	/// </summary>
	/// <version>06/10/2007</version>
	[AttributeUsage(AttributeTargets.Assembly, Inherited=false, AllowMultiple=false)]
	public class ApplicationKeyAttribute : Attribute 
	{
		/// <summary>
		/// Stores the assembly configuration application key
		/// </summary>
		public string ApplicationKey { get; private set; }
		
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="applicationKey">Specifies assembly application key</param>
		public ApplicationKeyAttribute(string applicationKey)
		{
			ApplicationKey = applicationKey;
		}
	}
}
