/*
 * Drops what has been cached, either everything or only what belongs to one domain, so that the
 * next read fetches it anew.
 */
namespace Velletec.MetaService.Client.Abstractions
{
    public interface IResettable
    {
        void Reset();

        void Reset(string domainId);
    }
}
