/*
 * Fills the Features list page from the feature gateway of the current meta domain each time it is
 * shown. Licensed features are sorted by name, and each gets an entry holding a new
 * FeatureConfigurationViewModel, titled with the feature name instead of a resource text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// ViewModel listing the licensed features of the meta domain, each opening its configuration page.
    /// </summary>
    public class FeaturesViewModel : ListViewModelBase
    {
        public override string Name { get { return "Features"; } }

        public FeaturesViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Objects in a list are disposed in the parent object.")]
        protected override void OnUpdateCategories()
        {
            // Old notifications are cleared, since ListViewModelBase.OnShow rebuilds the list on
            // every show.
            CloseAllNotifications();
            try
            {
                var features = ApplicationViewModel.GatewayFactory.GetFeatureGateway(MetaDomainId).ListLicensedFeatures().ToList();
                foreach (var feature in features.OrderBy(f => f.Name))
                {
                    AddListItem(new NavigationItem(ResourceHandler, new FeatureConfigurationViewModel(ApplicationViewModel, feature), NavigationType.Regular, feature.Name));
                }
                // An empty result is not an error: the list stays empty and a persistent
                // information note explains it.
                if (features.Count == 0)
                {
                    AddNotification(NotificationType.Information, ResourceHandler.GetString("NoLicensedFeatures"));
                }
            }
            catch (System.Exception ex)
            {
                // Any failure is logged and shown as a persistent error note.
                EventLog.WriteError(ex, "Failed to list licensed features: {0}", ex.Message);
                AddNotification(NotificationType.Error, ResourceHandler.GetString("FailedToLoadFeatures"));
            }
        }
    }
}
