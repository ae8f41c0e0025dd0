using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure
{
    /// <summary>
    /// A page of the application, found by its Name; Parameters are set before OnShow is called.
    /// </summary>
    public interface IPageViewModel
    {
        string Name { get; }
        Dictionary<string, string> Parameters { get; set; }
        void OnShow();
    }
}
