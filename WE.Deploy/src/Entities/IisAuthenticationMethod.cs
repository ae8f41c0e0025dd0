/*
 * Authentication methods for IIS, Anonymous = 0 through Windows = 3.
 */
namespace WE.Deploy.Entities
{
    public enum IisAuthenticationMethod
    {
        Anonymous,
        Basic,
        Digest,
        Windows
    }
}
