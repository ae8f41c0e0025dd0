/*
 * The IOs of the running machine: its file system, process start and environment.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using PRIVITIA.Welfare.Common.IO;

    public class Os : IOs
    {
        public Os()
        {
            Directory = new DirectoryImpl();
            File = new FileImpl();
            ProcessFactory = new ProcessFactoryImpl();
            Environment = new EnvironmentImpl();
        }

        public IDirectory Directory { get; private set; }
        public IFile File { get; private set; }
        public IProcessFactory ProcessFactory { get; private set; }
        public IEnvironment Environment { get; private set; }
    }
}
