/*
 * Writes formatted text to the console, with or without a line end, from a format string and its
 * arguments.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    public interface IConsoleWriter
    {
        void Write(string format, params object[] args);
        void WriteLine(string format, params object[] args);
    }
}
