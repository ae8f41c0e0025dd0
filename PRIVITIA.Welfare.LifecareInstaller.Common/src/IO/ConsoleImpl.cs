/*
 * Implements IConsole by passing each line straight to the system console.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.IO
{
    public class ConsoleImpl : IConsole
    {
        public void WriteLine(string value)
        {
            Console.WriteLine(value);
        }
    }
}
