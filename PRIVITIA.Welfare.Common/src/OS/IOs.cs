/*
 * Gathers directory, file, process-start and environment access into one object, so callers depend
 * on a single abstraction.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using PRIVITIA.Welfare.Common.IO;

    public interface IOs
    {
        IDirectory Directory { get; }
        IFile File { get; }
        IProcessFactory ProcessFactory { get; }
        IEnvironment Environment { get; }
    }
}
