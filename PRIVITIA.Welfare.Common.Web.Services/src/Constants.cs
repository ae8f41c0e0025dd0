/*
 * Holds the domain id that FieldValueMetaAction logs under by default.
 */
namespace PRIVITIA.Welfare.Common.Web.Services
{
    public static class Constants
    {
        public const string AccessDomainId = "Houston";
    }
}
