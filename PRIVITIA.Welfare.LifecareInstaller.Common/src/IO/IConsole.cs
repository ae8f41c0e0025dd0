namespace PRIVITIA.Welfare.LifecareInstaller.Common.IO
{
    /// <summary>
    /// Provides basic synchronous output methods.
    /// </summary>
    public interface IConsole
    {
        void WriteLine(string value);
    }
}
