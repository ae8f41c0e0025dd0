/*
 * Creates a new import engine on every call. The standard engine receives the security service
 * factory given at construction and the database engine does not. Both get the optional
 * WriteReturnItem callback, which is null unless passed.
 */
using System;
using Velletec.TSS.Client.Abstractions;

namespace Velletec.TSS.Client.Script
{
    public class ImportEngineFactory
    {
        private readonly ISecurityServiceFactory _securityServiceFactory;

        public ImportEngineFactory(ISecurityServiceFactory securityServiceFactory)
        {
            _securityServiceFactory = securityServiceFactory ?? throw new ArgumentNullException(nameof(securityServiceFactory));
        }

        public IStandardImportEngine CreateStandardImportEngine(WriteReturnItem writeReturnItem = null)
        {
            return new ImportEngine(_securityServiceFactory) { WriteReturnItem = writeReturnItem };
        }

        public IDbImportEngine CreateDbImportEngine(WriteReturnItem writeReturnItem = null)
        {
            return new ImportEngineDb() { WriteReturnItem = writeReturnItem };
        }
    }
}
