/*
 * Exposes one user's settings, fixed at construction by domain, user and context, through the
 * asynchronous user-configuration interface by delegating to the legacy configuration manager.
 * Reads and writes both wrap the caller's string serializer in a legacy serializer, using JSON
 * when no serializer is given. They run synchronously and return already-completed tasks.
 */
using System.Threading.Tasks;
using Velletec.MetaService.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    internal class LegacyUserConfiguration : IUserConfiguration
    {
        private readonly PRIVITIA.Welfare.Common.Configuration.IConfigurationManager _configurationManager;
        private readonly string _domainId;
        private readonly string _userId;
        private readonly string _context;

        public LegacyUserConfiguration(PRIVITIA.Welfare.Common.Configuration.IConfigurationManager configurationManager, string domainId, string userId, string context )
        {
            _configurationManager = configurationManager;
            _domainId = domainId;
            _userId = userId;
            _context = context;
        }

        /// <summary>
        /// The user configuration is looked up again on every call, since nothing is cached here.
        /// Any exception from the manager reaches the caller directly instead of being stored in
        /// the returned task.
        /// </summary>
        public Task<T> GetAsync<T>( string key, IStringSerializer<T> serializer = null )
        {
            if( serializer == null )
            {
                serializer = GetDefaultSerializer<T>();
            }

            LegacyConfigurationSerializer<T> configurationSerializer = new LegacyConfigurationSerializer<T>( serializer );
            return Task.FromResult( _configurationManager.GetUserConfiguration<T>( _domainId, _userId, _context, configurationSerializer ).Deserialize( key ) );
        }

        public Task SetAsync<T>( string key, T value, IStringSerializer<T> serializer = null )
        {
            if( serializer == null )
            {
                serializer = GetDefaultSerializer<T>();
            }

            LegacyConfigurationSerializer<T> configurationSerializer = new LegacyConfigurationSerializer<T>( serializer );
            // Whatever Serialize returns becomes the result of the completed task, which callers
            // see only as a plain Task.
            return Task.FromResult( _configurationManager.GetUserConfiguration<T>( _domainId, _userId, _context, configurationSerializer ).Serialize( key, value ) );
        }
        
        private static IStringSerializer<T> GetDefaultSerializer<T>()
        {
            return new JsonStringSerializer<T>();
        }
    }
}
