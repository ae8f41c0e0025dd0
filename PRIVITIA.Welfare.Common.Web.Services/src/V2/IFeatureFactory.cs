/*
 * Declares adding features and looking them up or checking for them by id.
 */
namespace PRIVITIA.Welfare.Common.Web.Services.V2
{
    public interface IFeatureFactory
    {
        void AddFeature(IFeature feature);
        IFeature GetFeature(string featureId);
        bool HasFeature(string featureId);
    }
}
