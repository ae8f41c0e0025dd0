using System.IO;
using PRIVITIA.Welfare.Common.Meta;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    /// <summary>
    /// Command processor that imports nothing: the meta script of a deployed package is left out
    /// (the installer imports its meta scripts itself), so the result holds no values and no failures.
    /// </summary>
    public class NullCommandProcessor : ICommandProcessor
    {
        public CommandProcessor.ImportResult Import(string domainId, TextReader reader, bool silent = false)
        {
            return new CommandProcessor.ImportResult();
        }
    }
}
