/*
 * A service behavior, put on a service class as an attribute, that stops the host from opening
 * when any public instance method declared on the service type lacks a
 * ClaimsPrincipalPermissionAttribute. WCF calls Validate while it builds the host. The first
 * method without the attribute is logged through SysLog and then raises a SecurityException, so
 * startup aborts. Methods named in Ignore are skipped.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	#region Using Directives

	using System;
	using System.Linq;
	using System.Reflection;
	using System.Diagnostics.CodeAnalysis;

	#endregion
	[AttributeUsage(AttributeTargets.Class)]
	public class DemandClaimsPrincipalPermissionBehavior : Attribute,
		System.ServiceModel.Description.IServiceBehavior
	{
		/// <summary>
		/// Entries are matched against method names exactly and case-sensitively; overloads share a
		/// name, so listing one name ignores all of its overloads.
		/// </summary>
		public string[] Ignore { get; set; }
		public DemandClaimsPrincipalPermissionBehavior()
		{
			// Starts empty so that Validate can call Contains at once; setting Ignore to null
			// would make that call throw.
			Ignore = Enumerable.Empty<string>().ToArray();
		}
		public void AddBindingParameters(System.ServiceModel.Description.ServiceDescription serviceDescription,
			System.ServiceModel.ServiceHostBase serviceHostBase,
			System.Collections.ObjectModel.Collection<System.ServiceModel.Description.ServiceEndpoint> endpoints,
			System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyDispatchBehavior(
			System.ServiceModel.Description.ServiceDescription serviceDescription,
			System.ServiceModel.ServiceHostBase serviceHostBase)
		{
		}

		#region IServiceBehavior Members

		[SuppressMessage("Microsoft.Usage", "CA2201",
			Justification = "Need to specify argument in exception.")]
		public void Validate(
			System.ServiceModel.Description.ServiceDescription serviceDescription,
			System.ServiceModel.ServiceHostBase serviceHostBase)
		{
			string serviceTypeFullName = serviceDescription.ServiceType.FullName;

			Func<MethodInfo, bool> metadataPredicate = m => !Ignore.Contains(m.Name);

			// DeclaredOnly leaves out inherited methods, so public methods from a base class are
			// never checked.
			foreach (var m in serviceDescription.ServiceType.GetMethods(BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.Instance)
				.Where(metadataPredicate))
			{
				if (!m.GetCustomAttributes(typeof(System.IdentityModel.Services.ClaimsPrincipalPermissionAttribute)).Any())
				{
					string message = string.Format("Missing ClaimsPrincipalPermissionAttribute for {0} exposed by {1}.",
						m.Name, serviceTypeFullName);

					Diagnostics.SysLog log = new Diagnostics.SysLog(serviceTypeFullName, Configuration.ConfigurationManager.SystemDomain);
					log.ReportError(message);

					throw new System.Security.SecurityException(message);
				}
			}
		}

		#endregion
	}
}
