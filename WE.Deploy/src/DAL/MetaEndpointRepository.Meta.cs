/*
 * The rest of MetaEndpointRepository: with a command processor (007) it declares the meta keys
 * the endpoints are kept under before it first saves one, as DatabaseSettingsRepository does for its settings.
 */
using System.IO;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Meta;

namespace WE.Deploy.DAL
{
    public partial class MetaEndpointRepository
    {
        /// <summary>
        /// Each line declares one key pattern with its kind and further fields; "*" stands for any
        /// endpoint name or host. Node entries cover every level of the tree, and the String and
        /// Bool leaves match exactly what Save writes.
        /// </summary>
        private const string MetaSchema = @"
            AddMetaKey|Common.Diagnostics.Endpoints|Node|Internal|Global|1
            AddMetaKey|Common.Diagnostics.Endpoints.*|Node|Internal|Global|1
            AddMetaKey|Common.Diagnostics.Endpoints.*.Type|String|Internal|Global|1
            AddMetaKey|Common.Diagnostics.Endpoints.*.Packages|String|Internal|Global|1
            AddMetaKey|Common.Diagnostics.Endpoints.*.Hosts|Node|Internal|Global|1
            AddMetaKey|Common.Diagnostics.Endpoints.*.Hosts.*|Node|Internal|Global|1
            AddMetaKey|Common.Diagnostics.Endpoints.*.Hosts.*.Address|String|Internal|Global|1
            AddMetaKey|Common.Diagnostics.Endpoints.*.Hosts.*.Authenticate|Bool|Internal|Global|1";

        /// <summary>
        /// Keeps the processor so that DeclareMetaSchema can import the schema before the first
        /// save.
        /// </summary>
        public MetaEndpointRepository(IConfigurationManager configurationManager, ICommandProcessor commandProcessor, string hostName)
            : this(configurationManager, hostName)
        {
            _commandProcessor = commandProcessor;
        }

        private ICommandProcessor _commandProcessor;

        private void DeclareMetaSchema()
        {
            // Clearing the processor after the import makes later calls skip it; while
            // configuration is unavailable the processor is kept and the declaration is tried
            // again on the next Save.
            if (_commandProcessor != null && Available)
            {
                _commandProcessor.Import(ConfigurationManager.SystemDomainId, new StringReader(MetaSchema), true);
                _commandProcessor = null;
            }
        }
    }
}
