/*
 * Returns generated keys as strings, either at a default size or at a size the caller chooses.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    public interface ICrypto
    {
        string GenerateKey();
        string GenerateKey(int size);
    }
}
