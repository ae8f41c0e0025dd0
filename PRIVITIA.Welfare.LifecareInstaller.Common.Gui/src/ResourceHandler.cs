/*
 * Reads typed values from a WPF ResourceDictionary, by default the running application's
 * resources, by casting each entry to the requested type; an entry of another type throws
 * InvalidCastException.
 */
using System.Windows;
using System.Windows.Media;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui
{
    public class ResourceHandler : IResourceHandler
    {
        private readonly ResourceDictionary _resourceDictionary;

        public ResourceHandler(ResourceDictionary resourceDictionary = null)
        {
            // Without an argument this needs Application.Current, so the handler cannot be built
            // outside a running WPF application.
            _resourceDictionary = resourceDictionary ?? Application.Current.Resources;
        }

        public string GetString(string key)
        {
            return (string)_resourceDictionary[key];
        }

        public string GetString(string key, params object[] args)
        {
            // The entry is used as a composite format string, so {0}, {1} and so on are filled
            // from args.
            return string.Format((string)_resourceDictionary[key], args);
        }

        public Color GetColor(string key)
        {
            return (Color)_resourceDictionary[key];
        }

        public string GetColorString(string key)
        {
            // Returns the color in WPF's hex form, for example #FF0000FF for opaque blue.
            return GetColor(key).ToString();
        }

        public FontFamily GetFontFamily(string key)
        {
            return (FontFamily)_resourceDictionary[key];
        }

        public Style GetStyle(string key)
        {
            return (Style)_resourceDictionary[key];
        }

        public DataTemplate GetDataTemplate(string key)
        {
            return (DataTemplate)_resourceDictionary[key];
        }
    }
}
