/*
 * Creates connections, either without input or for a given identity. TConnection is covariant, so
 * a factory of a derived type can serve where a factory of its base type is expected.
 */
namespace PRIVITIA.Welfare.Common.Threading
{
    public interface IConnectionFactory<out TConnection>
    {
        TConnection Create();
    }

    public interface IConnectionFactory<out TConnection, in TConnectionIdentity>
        where TConnectionIdentity : IConnectionIdentity
    {
        TConnection Create(TConnectionIdentity identity);
    }
}
