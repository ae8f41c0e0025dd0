/*
 * A shared builder that ignores all context and always builds the shared do-nothing logger.
 */
namespace Velletec.SysLog.Client.Abstractions
{
    public class NullSysLoggerBuilder : ISysLoggerBuilder
    {
        public static NullSysLoggerBuilder Instance { get; } = new NullSysLoggerBuilder();

        /// <summary>
        /// The private constructor leaves Instance as the only object of this type.
        /// </summary>
        private NullSysLoggerBuilder() { }

        // reSharper disable once UnusedParameter.Local
        public ISysLoggerBuilder AddContext(string key, string value) => this;

        public ISysLogger Build() => NullSysLogger.Instance;
    }
}
