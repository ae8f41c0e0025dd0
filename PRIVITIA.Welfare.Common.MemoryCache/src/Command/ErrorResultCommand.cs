/*
 * Command that needs no cache context: executing it returns an ERROR status carrying the given
 * message, and it is never restricted.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Command
{
    public class ErrorResultCommand : ICommand
    {
        private readonly string _message;

        public bool RestrictedCommand { get { return false; } }

        public ErrorResultCommand(string message)
        {
            _message = message;
        }

        public Result Execute()
        {
            return new Result("ERROR " + _message);
        }
    }
}
