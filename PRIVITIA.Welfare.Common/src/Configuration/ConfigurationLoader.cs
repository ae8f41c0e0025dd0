/*
 * Deserializes named XML files into typed objects and caches each one by name for the life of the
 * process. The folder comes from the WelfareConfigurationPath app setting unless set directly.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Configuration;
using System.Threading;

namespace PRIVITIA.Welfare.Common.Configuration
{
	public class ConfigurationLoader
	{
		private static string _configurationPath = null;

		static ConfigurationLoader()
		{
			_configurationPath = null;
		}

		public static string ConfigurationPath
		{
			get 
			{
				if (_configurationPath == null)
				{
					_configurationPath = System.Configuration.ConfigurationManager.AppSettings["WelfareConfigurationPath"];
					if (_configurationPath == null)
					{
						throw new System.InvalidOperationException("WelfareConfigurationPath has not been set in AppSettings");
					}
				}
				return _configurationPath; 
			}
			// Setting the path leaves cached objects in place.
			set { _configurationPath = value; }
		}

		private static Dictionary<string, object> m_configurations = new Dictionary<string, object>();
		public static T ReadConfiguration<T>(string name)
		{
			T t = default(T);

			try
			{
				// The lock is held during the file read, so each name is deserialized once.
				Monitor.Enter(m_configurations);
				if (!m_configurations.ContainsKey(name))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(T));
					
					// Path C:\cfg and name Bus give C:\cfg\Bus.xml.
					using (XmlTextReader reader = new XmlTextReader(ConfigurationPath + @"\" + name + ".xml"))
					{
						reader.XmlResolver = null;
						t = (T)serializer.Deserialize(reader);
						m_configurations[name] = t;
					}
				}
				// Asking for a cached name with a different T throws InvalidCastException.
				t = (T)m_configurations[name];
			}
			finally
			{
				Monitor.Exit(m_configurations);
			}
			return t;
		}
	}
}
