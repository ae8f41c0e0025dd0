/*
 * Sends formatted text to standard output through IConsoleWriter, so callers can swap the console
 * for a test double. Both methods pass the format and arguments to Console unchanged, and
 * composite formatting applies as in string.Format.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System;

    /// <summary>
    /// Replacement of <see cref="Console"/> class
    /// </summary>
    public class ConsoleWriter : IConsoleWriter
    {
        /// <summary>
        /// See <see cref="Console.Write(string, object[])"/>
        /// </summary>
        public void Write(string format, params object[] args)
        {
            Console.Write(format, args);
        }

        /// <summary>
        /// See <see cref="Console.WriteLine(string, object[])"/>
        /// </summary>
        public void WriteLine(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }
    }
}
