/*
 * How IIS treats client certificates; Ignore = 0 is the default value.
 */
namespace WE.Deploy.Entities
{
    public enum IisClientCertificateMethod
    {
        Ignore,
        Allow,
        Require
    }
}
