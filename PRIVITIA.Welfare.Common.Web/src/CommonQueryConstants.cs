/*
 * Holds the query-string parameter names shared across the site, as constants, so every page
 * spells them the same.
 */
namespace PRIVITIA.Welfare.Common.Web
{
    public class CommonQueryConstants
    {
        public const string IdpMethod = "idpmethod";
        public const string IdpTarget = "idptarget";
        public const string IdpAction = "idpaction";
        public const string IdpRefresh = "idprefresh";
        public const string Artifact = "artifact";
        public const string Domain = "domain";
        public const string QueryParameterPrefix = "TE_";
        public const string Theme = "TE_Theme";
        public const string UiCulture = "UICulture";

        /// <summary>
        /// Private, so the class is never instantiated and serves only as a holder of constants.
        /// </summary>
        private CommonQueryConstants()
        {
        }
    }
}
