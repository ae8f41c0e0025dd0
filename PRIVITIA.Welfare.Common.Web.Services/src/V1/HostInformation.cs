/*
 * Two data contracts describe a running application for the operational service. HostInformation
 * records machine and process facts when it is constructed, and ApplicationInformation lists the
 * non-dynamic assemblies loaded at that moment. Both take their values in the constructor on the
 * sending side. The DataContractSerializer does not run constructors when it deserializes, so a
 * received object carries the sender's values, not the receiver's.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Web.Services.V1
{
    /// <summary>
    /// The machine and runtime an application runs on (OperationalService.GetHostInformation).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class HostInformation
    {
        public HostInformation()
        {
            // Each value is read once, so the object is a snapshot and does not update later.
            MachineName = Environment.MachineName;
            OSVersion = Environment.OSVersion.ToString();
            ClrVersion = Environment.Version.ToString();
            Is64BitProcess = Environment.Is64BitProcess;
            ProcessorCount = Environment.ProcessorCount;
            // Process.StartTime is in the machine's local time, not UTC.
            StartTime = System.Diagnostics.Process.GetCurrentProcess().StartTime;
        }

        [DataMember]
        public string MachineName { get; set; }
        [DataMember]
        public string OSVersion { get; set; }
        [DataMember]
        public string ClrVersion { get; set; }
        [DataMember]
        public bool Is64BitProcess { get; set; }
        [DataMember]
        public int ProcessorCount { get; set; }
        [DataMember]
        public DateTime StartTime { get; set; }
    }

    /// <summary>
    /// The application's settings and the assemblies it has loaded (OperationalService.GetApplicationInformation).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class ApplicationInformation
    {
        public ApplicationInformation()
        {
            // The constructor adds no settings, so AppSettings stays empty unless it is filled
            // after construction.
            AppSettings = new List<AppSetting>();
            Assemblies = new List<AssemblyInfo>();
            // Only assemblies already loaded in the current AppDomain at construction are listed,
            // and assemblies loaded later do not appear.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Assemblies emitted at run time are skipped, so no properties are loaded for
                // them.
                if (assembly.IsDynamic)
                    continue;
                var properties = Common.Reflection.AssemblyProperties.LoadProperties(assembly);
                Assemblies.Add(new AssemblyInfo
                {
                    AssemblyName = properties.Name,
                    AssemblyFullName = properties.FullName,
                    AssemblyVersion = properties.Version,
                    AssemblyDescription = properties.Description,
                    AssemblyProduct = properties.Product,
                    AssemblyCopyright = properties.Copyright
                });
            }
        }

        [DataMember]
        public List<AppSetting> AppSettings { get; set; }
        [DataMember]
        public List<AssemblyInfo> Assemblies { get; set; }
    }
}
