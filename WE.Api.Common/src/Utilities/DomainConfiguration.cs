/*
 * Gives lazy access to one domain's configuration reader and writer. Neither is fetched from
 * ConfigurationManager until its property is first read, and Flush only touches a writer that
 * already exists.
 */
using System;
using WE.Api.Common.Interfaces;
using PRIVITIA.Welfare.Common.Configuration;

namespace WE.Api.Common.Utilities
{
    public class DomainConfiguration : IDomainConfiguration
    {
        private readonly string _domainId;
        private readonly Lazy<IConfigurationReader2> _reader;
        private readonly Lazy<IConfigurationWriter> _writer;

        public DomainConfiguration(string domainId)
        {
            // The id is checked now, but the domain itself is looked up only when a property is
            // first accessed.
            if (string.IsNullOrEmpty(domainId))
            {
                throw new ArgumentException("The domain ID cannot be null or empty.", "domainId");
            }

            _domainId = domainId;
            // Lazy<T> built from just a factory is thread-safe, so each factory's value is created
            // at most once per instance.
            _reader = new Lazy<IConfigurationReader2>(CreateDomainReader);
            _writer = new Lazy<IConfigurationWriter>(CreateDomainWriter);
        }

        public IConfigurationReader2 DomainReader
        {
            get { return _reader.Value; }
        }

        public IConfigurationWriter DomainWriter
        {
            get { return _writer.Value; }
        }

        public void Flush()
        {
            // Checking IsValueCreated stops Flush from creating a writer only to flush it.
            if (_writer.IsValueCreated)
            {
                _writer.Value.Flush();
            }
        }

        private IConfigurationReader2 CreateDomainReader()
        {
            return ConfigurationManager.GetDomain(_domainId).GetReader();
        }

        private IConfigurationWriter CreateDomainWriter()
        {
            return ConfigurationManager.GetDomain(_domainId).GetWriter();
        }
    }
}
