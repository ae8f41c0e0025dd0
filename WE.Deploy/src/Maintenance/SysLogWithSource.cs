/*
 * Reports errors through SysLog, using the title of the generic type's assembly as the log source.
 * First throws if that assembly has no AssemblyTitleAttribute.
 */
using System;
using System.Linq;
using System.Reflection;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace WE.Deploy.Maintenance
{
  internal static class SysLogWithSource
  {
    private static string GetSource<T>()
    {
      var titleAttribute = (AssemblyTitleAttribute)typeof(T).GetTypeInfo().Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute)).First();
      return titleAttribute.Title;
    }

    internal static string ReportError<T>(string domain, string message, Exception exception)
    {
      return new SysLog(GetSource<T>(), domain).ReportError(message, exception);
    }
  }
}
