/*
 * In production mode the machine runs ASP.NET in retail mode: machine.config of the running
 * framework gets <system.web><deployment retail="true"/></system.web>.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace WE.Deploy.Actions
{
    public class MachineConfigurationAction
    {
        /// <summary>
        /// The log may be null; every log call uses ?. so the action also runs without logging.
        /// </summary>
        private readonly ISysLogBase _log;

        public MachineConfigurationAction(ISysLogBase log)
        {
            _log = log;
        }

        /// <summary>
        /// The path defaults to Config\machine.config under the directory of the runtime executing
        /// this process. It is settable so that another file can be targeted.
        /// </summary>
        public string MachineConfigPath { get; set; } = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "Config", "machine.config");

        /// <summary>
        /// Any exception inside the try is logged as a warning and not rethrown, so a failure here
        /// does not abort the caller.
        /// </summary>
        public void SetMachineConfiguration()
        {
            try
            {
                if (!File.Exists(MachineConfigPath))
                {
                    return;
                }

                var document = XDocument.Load(MachineConfigPath);
                // Only a direct child of the root is considered; a system.web nested deeper, for
                // example in a location element, is not.
                var systemWeb = document.Root.Element("system.web");
                if (systemWeb == null)
                {
                    systemWeb = new XElement("system.web");
                    document.Root.Add(systemWeb);
                }
                var deployment = systemWeb.Element("deployment");
                // Casting a missing attribute to string gives null, so a missing deployment
                // element or retail attribute falls through to the write. The comparison is exact,
                // so retail="True" is rewritten as "true" and saved, while "true" returns without
                // saving.
                if ((string)deployment?.Attribute("retail") == "true")
                {
                    return;
                }
                if (deployment == null)
                {
                    deployment = new XElement("deployment");
                    systemWeb.Add(deployment);
                }
                deployment.SetAttributeValue("retail", "true");
                // The file is saved only when something changed, and the information message is
                // logged only after the save succeeded.
                document.Save(MachineConfigPath);
                _log?.ReportInformation("Set deployment retail=\"true\" in " + MachineConfigPath);
            }
            catch (Exception ex)
            {
                _log?.ReportWarning("Failed to set retail mode in " + MachineConfigPath + ": " + ex.Message, ex);
            }
        }
    }
}
