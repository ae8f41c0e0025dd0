/*
 * Extends a command with a sync flag that callers can both read and set.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public interface ISyncCommand: ICommand
    {
        bool IsSync { get; set; }

    }
}
