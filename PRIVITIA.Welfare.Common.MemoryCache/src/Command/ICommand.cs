/*
 * Contract for a cache command that can be executed and flagged as restricted.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public interface ICommand
    {
        bool RestrictedCommand { get; }

        Result Execute();
    }
}
