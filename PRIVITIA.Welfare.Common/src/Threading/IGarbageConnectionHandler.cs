/*
 * Receives connections to Discard. It is contravariant, so a handler for a base type also accepts
 * derived connections.
 */
namespace PRIVITIA.Welfare.Common.Threading
{
    public interface IGarbageConnectionHandler<in TConnection>
    {
        void Discard(TConnection connection);
    }
}
