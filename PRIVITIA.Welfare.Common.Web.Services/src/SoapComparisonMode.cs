/*
 * Declares three named SOAP comparison modes with ordinal values 0 to 2.
 */
namespace PRIVITIA.Welfare.Common.Web.Services
{
    public enum SoapComparisonMode
    {
        Identical,
        IdenticalSchema,
        SchemaSubset
    }
}
