/*
 * Creates a disposable ITssHandler from an address, a system user and password, and a domain.
 */
namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public interface ITssHandlerFactory
    {
        ITssHandler CreateTssHandler(string tnsAddress, string tssSysUser, string tssSysPwd, string tssDomain);
    }
}
