/*
 * Holds a user's display preferences (theme, font size, UI culture and two mode flags) and loads
 * and saves them as one object under a fixed key. Storage goes through the user configuration
 * serializer tied to an ExecutionContext. Every setter marks the instance dirty, Load clears that
 * flag, and callers check IsDirty to decide whether Save is needed.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Web
{
	[Serializable]
	public class UserContextSettings
	{
        private static string m_key = "UserContextSetting";
     
        /// <summary>
        /// Defaults used when nothing is stored: theme "blue", font size "FontSizeSmall", an empty
        /// UI culture and both modes off.
        /// </summary>
        private string m_theme = "blue";
		private string m_uiCulture = String.Empty;
		private string m_fontSize = "FontSizeSmall";

        private bool m_accessibilityMode = false;
        private bool m_extendedGUIMode = false;

        private bool m_isDirty = false;
             
        public static string Key
        {
            get { return m_key; }
        }

        /// <summary>
        /// A missing entry yields a default instance. The dirty flag is cleared after
        /// deserializing, so a loaded or defaulted instance always starts clean, whatever the
        /// serializer's setters did.
        /// </summary>
        public static UserContextSettings Load(ExecutionContext context)
        {
            UserConfigurationSerializer<UserContextSettings> serializer = 
                ConfigurationManager.GetUserConfiguration<UserContextSettings>(context);

            UserContextSettings settings = serializer.Deserialize(Key);
            
            if(settings==null)
                settings = new UserContextSettings();

            settings.m_isDirty = false;

            return settings;
        }

        /// <summary>
        /// Returns the serializer's result and leaves IsDirty unchanged.
        /// </summary>
        public static bool Save(UserContextSettings settings, ExecutionContext context)
        {
            UserConfigurationSerializer<UserContextSettings> serializer =
                ConfigurationManager.GetUserConfiguration<UserContextSettings>(context);

            return serializer.Serialize(Key, settings);
        }

        public bool IsDirty
        {
            get { return m_isDirty; }
        }

		public string Theme
		{
			get { return m_theme; }
			// Any assignment, even of the current value, marks the settings dirty.
			set 
			{
                m_theme = value;
                m_isDirty = true;
            }
		}
		
		public string FontSize
		{
			get { return m_fontSize; }
			set 
			{
                m_fontSize = value;
                m_isDirty = true;
			}
		}

		public string UICulture
		{
			get { return m_uiCulture; }
			set 
			{
                m_uiCulture = value;
                m_isDirty = true;
            }
        }

        public bool AccessibilityMode
        {
            get { return m_accessibilityMode; }
            set 
            {
                m_accessibilityMode = value;
                m_isDirty = true;
            }
        }

        public bool ExtendedGUIMode
        {
            get { return m_extendedGUIMode; }
            set 
            {
                m_extendedGUIMode = value;
                m_isDirty = true;
            }
        }
	}
}
