/*
 * Creates an instance of T from a type string that is either a bare type name or a type name
 * followed by a comma and an assembly reference. CreateInstance loads that assembly by display
 * name, and CreateInstanceFromFile loads it by file path. Without a comma, both methods search the
 * calling assembly.
 */
#region

using System;
using System.Reflection;
using PRIVITIA.Welfare.Common.DesignByContract;


#endregion

namespace PRIVITIA.Welfare.Common.Reflection
{
	public class TypeInstanciator<T>
	{
		public static T CreateInstance(string typeInfo)
		{
			Validation.AssertNotEmpty(typeInfo);
			
			Assembly assembly;
			int index = typeInfo.IndexOf(',');
			if (index != -1)
			{
				assembly = Assembly.Load(typeInfo.Substring(index + 1));
				typeInfo = typeInfo.Substring(0, index);
			}
			else
			{
				assembly = Assembly.GetCallingAssembly();
			}
			T result = (T) assembly.CreateInstance(typeInfo);
			Validation.AssertNotNull(result, "Failed to create instance of type '" + typeInfo + "'");
			return result;
		}
		
		public static T CreateInstanceFromFile(string typeInfo)
		{
			Validation.AssertNotEmpty(typeInfo);
			
			Assembly assembly;
			int index = typeInfo.IndexOf(',');
			if (index != -1)
			{
				assembly = Assembly.LoadFile(typeInfo.Substring(index + 1));
				typeInfo = typeInfo.Substring(0, index);
			}
			else
			{
				assembly = Assembly.GetCallingAssembly();
			}
			T result = (T) assembly.CreateInstance(typeInfo);
			Validation.AssertNotNull(result, "Failed to create instance of type '" + typeInfo + "'");
			return result;
		}
	}
}
