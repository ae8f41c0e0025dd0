/*
 * Follows the same lazy pattern as DomainConfiguration but is bound to
 * ConfigurationManager.SystemDomain. The reader and writer are created on first property access,
 * and Flush flushes the writer only if it was created.
 */
using System;
using WE.Api.Common.Interfaces;
using PRIVITIA.Welfare.Common.Configuration;

namespace WE.Api.Common.Utilities
{
    public class SystemConfiguration : ISystemConfiguration
    {
        private readonly Lazy<IConfigurationReader2> _reader;
        private readonly Lazy<IConfigurationWriter> _writer;

        public SystemConfiguration()
        {
            _reader = new Lazy<IConfigurationReader2>(CreateSystemReader);
            _writer = new Lazy<IConfigurationWriter>(CreateSystemWriter);
        }

        public IConfigurationReader2 SystemReader
        {
            get { return _reader.Value; }
        }
        
        public IConfigurationWriter SystemWriter
        {
            get { return _writer.Value; }
        }

        public void Flush()
        {
            if (_writer.IsValueCreated)
            {
                _writer.Value.Flush();
            }
        }

        /// <summary>
        /// The factories are static because they read no instance state.
        /// </summary>
        private static IConfigurationReader2 CreateSystemReader()
        {
            return ConfigurationManager.SystemDomain.GetReader();
        }

        private static IConfigurationWriter CreateSystemWriter()
        {
            return ConfigurationManager.SystemDomain.GetWriter();
        }
    }
}
