/*
 * Declares one parameterless Authorize operation that returns nothing to implementers.
 */
namespace PRIVITIA.Welfare.Common.Web.Services.Actions
{
    public interface IFeatureAuthorizeAction
    {
        void Authorize();
    }
}
