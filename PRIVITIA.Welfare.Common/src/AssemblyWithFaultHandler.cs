using System;
using System.IO;
using System.Reflection;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common
{
    /// <summary>
    /// This class wraps an Assembly and implements the GetTypes method. If Common.SysLog has been initialized, this class will handle 
    /// type loader exceptions by logging them to the SysLog before throwing the original FileNotFoundException. This is intended to provide
    /// a clue as to why a given assembly wasn't loadable.
    /// </summary>
    public class AssemblyWithFaultHandler
    {
        private readonly Assembly _assembly;
        public AssemblyWithFaultHandler(Assembly assembly)
        {
            _assembly = assembly;
        }

        public Type[] GetTypes()
        {
            try
            {
                return _assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                var sb = new System.Text.StringBuilder();
                foreach (var ex in e.LoaderExceptions)
                {
                    sb.AppendLine(ex.Message);
                    var fileNotFoundException = ex as FileNotFoundException;
                    if (fileNotFoundException != null)
                    {
                        if (!string.IsNullOrEmpty(fileNotFoundException.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(fileNotFoundException.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }

                var msg = sb.ToString();
                if (SysLog.IsInitialized)
                {
                    var log = new SysLog("AssemblyFaultHandler", ConfigurationManager.SystemDomain);
                    log.ReportError(msg);
                }

                throw new FileNotFoundException(msg);
            }
        }
    }
}
