/*
 * Reports the application's version from the "Version" appSetting, returning an empty string when
 * the setting is absent, and logs each result at debug level.
 */
#region Using Directives
using System;
using System.Configuration;
using System.Linq;
using PRIVITIA.Welfare.Common.Diagnostics;
#endregion


namespace PRIVITIA.Welfare.Common.Configuration {
	public class VersionReader : IVersionReader {
		#region Properties
		public SysLog SysLog {
			// Creates a new SysLog on every access. ConfigurationManager here is the class that
			// provides SystemDomain, not System.Configuration's, which is why AppSettings is fully
			// qualified below.
			get { return new SysLog("PRIVITIA.Welfare.Common.Configuration.VersionReader", ConfigurationManager.SystemDomain.DomainId); }
		}
		#endregion

		#region IVersionReader Members
		public bool HasVersion {
			get {
				bool result = System.Configuration.ConfigurationManager.AppSettings.AllKeys.Contains("Version");
				SysLog.ReportDebug(string.Format("HasVersion returned value: {0}", result));
				return result;
			}
		}

		public string ReadVersion() {
			// Going through HasVersion also logs that check, so one call writes two debug lines.
			string version = HasVersion ? System.Configuration.ConfigurationManager.AppSettings["Version"] : string.Empty;
			SysLog.ReportDebug("ReadVersion returned value: " + version);
			return version;
		}
		#endregion
	}
}
