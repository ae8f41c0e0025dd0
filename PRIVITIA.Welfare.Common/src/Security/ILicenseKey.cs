/*
 * Licence data whose only setter is Consumer. It exposes HasExpired and IsValid flags alongside
 * the ValidThrough date.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    public interface ILicenseKey
    {
        System.DateTime ValidThrough { get; }

        string Service { get; }

        string Consumer { get; set; }

        string Domain { get; }

        bool HasExpired { get; }

        bool IsValid { get; }

        bool InternalUse { get; }
    }
}
