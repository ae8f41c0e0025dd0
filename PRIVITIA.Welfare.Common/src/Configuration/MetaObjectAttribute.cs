/*
 * Marks a property that ConfigurationSerializer2 handles as a nested object.
 */
#region Using Directives

using System;

#endregion


namespace PRIVITIA.Welfare.Common.Configuration {
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class MetaObjectAttribute : Attribute {}
}
