using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Reflection;
using PRIVITIA.Welfare.Common.Web.Security;

namespace PRIVITIA.Welfare.Common.Web
{
    /// <summary>
    /// This HttpModule can be used to wrap a collection of HttpModules that can then be treated as a single module.
    /// 
    /// The modules that should be loaded will be defined in the <see cref="ConfigurationReader"/> under the following key
    /// (template=`{store}`,`{platform}`,`{application}`)
    /// 
    /// ```
    /// {store}.{platform}.{application}.HttpModules[{module}] = {
    ///   IsEnabled   = bool,
    ///   Type        = type
    /// }
    /// ```
    /// 
    /// NOTE: This module is automatically added to the `{application}` by editing the `System.Web.Modules` section in the consuming application `Web.Config`
    /// </summary>
    public class CommonApplicationModules : HttpModuleBase, IHttpModule, IHasDiagnostics {

        private readonly List<IHttpModule> _modules = new List<IHttpModule>();

        public CommonApplicationModules() {
            _modules = LoadApplicationModules();
        }

        public void Init(HttpApplication context) {
            foreach (IHttpModule module in _modules) {
                module.Init(context);
            }
        }

        public void Dispose() {
            foreach (IHttpModule module in _modules) {
                module.Dispose();
            }
        }

        public void PerformDiagnostics(DiagnosticsResult result) {
            // ReSharper disable SuspiciousTypeConversion.Global
            foreach (IHasDiagnostics module in _modules.OfType<IHasDiagnostics>()) {
                module.PerformDiagnostics(result);
                // ReSharper restore SuspiciousTypeConversion.Global
            }
        }

        private List<IHttpModule> LoadApplicationModules() {
            List<IHttpModule> result = new List<IHttpModule>();

            // load our  common application modules 
            ConfigurationReader configReader = ConfigurationManager.GetDomain(Domain).GetReader();
            if (configReader.ContainsKey(ApplicationKey + ".HttpModules")) {
                foreach (ConfigurationItem configKey in configReader[ApplicationKey + ".HttpModules"]) {
                    if (configKey["IsEnabled"].GetBool()) {
                        result.Add(TypeInstanciator<IHttpModule>.CreateInstance(configKey["Type"].GetString()));
                    }
                }
            }
            return result;
        }
    } // end class CommonApplicationModules
}
