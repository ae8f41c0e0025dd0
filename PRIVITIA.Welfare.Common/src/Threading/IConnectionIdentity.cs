/*
 * Identifies a connection target by a single string Id.
 */
namespace PRIVITIA.Welfare.Common.Threading
{
    public interface IConnectionIdentity
    {
        string Id { get; }
    }
}
