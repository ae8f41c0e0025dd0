/*
 * Holds the name of one federation profile that is allowed.
 */
namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class AllowedFederationProfile
    {
        public string Name { get; set; }
    }
}
