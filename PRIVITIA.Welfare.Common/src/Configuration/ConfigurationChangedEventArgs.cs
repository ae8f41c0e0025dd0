/*
 * Serializable event data naming the configuration section that changed; the name is fixed at
 * construction.
 */
using System;

namespace PRIVITIA.Welfare.Common.Configuration {
	[Serializable]
	public class ConfigurationChangedEventArgs : EventArgs {
		private readonly string sectionName;

		public ConfigurationChangedEventArgs(string sectionName) {
			this.sectionName = sectionName;
		}

		public String SectionName {
			get {
				return sectionName;
			}
		}
	}
}
