/*
 * Immutable pair of a Windows event log name and an event source, visible only inside this
 * assembly.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    class WinEventLogValue
    {
        public string WindowsLogName { get; }
        public string Source { get; }

        public WinEventLogValue(string windowsLogName, string source)
        {
            WindowsLogName = windowsLogName;
            Source = source;
        }
    }
}
