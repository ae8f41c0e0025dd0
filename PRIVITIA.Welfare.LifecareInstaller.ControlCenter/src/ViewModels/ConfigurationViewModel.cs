/*
 * Fills the configuration menu with navigation entries: four pages always appear, and GemFlags and
 * PathTool are added depending on the server roles and enabled subsystems in the installation
 * parameters.
 */
using System.Diagnostics.CodeAnalysis;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// ViewModel listing the configuration pages.
    /// </summary>
    public class ConfigurationViewModel : ListViewModelBase
    {
        /// <summary>
        /// Gets the name of this view.
        /// </summary>
        public override string Name { get { return "Configuration"; } }
        
        public ConfigurationViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
        }
        
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Objects in a list are disposed in the parent object.")]        
        protected override void OnUpdateCategories()
        {
            // The cloud domain page is added with its own view model instance, while the other
            // entries are given by name only.
            AddListItem(new NavigationItem(ResourceHandler, new CloudDomainIdChangeViewModel(ApplicationViewModel), NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "Features", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "NetworkEnvironment", NavigationType.Regular));
            AddListItem(new NavigationItem(ResourceHandler, "AccessDnsService", NavigationType.Regular));
            // GemFlags appears only on an Appserver whose TSS domain has the BDT subsystem
            // enabled.
            if (InstallationParametersUtil.HasAnyOfRoles(InstallationParameters, ServerRole.Appserver) &&
                InstallationParameters.IsEnabledDomain(TssDomainId, SubSystem.BDT, null))
            {
                AddListItem(new NavigationItem(ResourceHandler, "GemFlags", NavigationType.Regular));
            }
            if (InstallationParametersUtil.HasAnyOfRoles(InstallationParameters, ServerRole.Appserver))
            {
                // PathTool needs only the Appserver role.
                AddListItem(new NavigationItem(ResourceHandler, "PathTool", NavigationType.Regular));
            }
        }
    }
}
