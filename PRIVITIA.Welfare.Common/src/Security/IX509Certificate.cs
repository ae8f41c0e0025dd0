/*
 * A minimal certificate view that exposes only its hash as a byte array.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    public interface IX509Certificate
    {
        byte[] GetCertHash();
    }
}
