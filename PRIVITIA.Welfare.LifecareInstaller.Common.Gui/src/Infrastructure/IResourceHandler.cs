/*
 * Looks up the application's resources by key: texts, also with arguments, colors as a Color or as
 * a string, font families, styles and data templates.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure
{
    public interface IResourceHandler
    {
        string GetString(string key);
        string GetString(string key, params object[] args);
        Color GetColor(string key);
        string GetColorString(string key);
        FontFamily GetFontFamily(string key);
        Style GetStyle(string key);
        DataTemplate GetDataTemplate(string key);
    }
}
