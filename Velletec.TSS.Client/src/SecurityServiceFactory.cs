/*
 * Builds ISecurityService instances that all share the one injected connection factory. Each call
 * returns a new SecurityService, and the two overloads differ only in whether a domain id is
 * passed along with the host, port and domain.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

using Velletec.TSS.Client.Abstractions;

using System;

namespace Velletec.TSS.Client
{
    /// <summary>
    /// A factory for <see cref="ISecurityService"/> implementations.
    /// </summary>
    internal class SecurityServiceFactory : ISecurityServiceFactory
    {
        private readonly IConnectionFactory _connectionFactory;

        public SecurityServiceFactory(IConnectionFactory connectionFactory)
        {
            // A null connection factory fails here at construction rather than later inside
            // SecurityService.
            _connectionFactory = connectionFactory ?? throw new ArgumentNullException(nameof(connectionFactory));
        }

        public ISecurityService CreateSecurityService(string tssHost, int tssPort, string tssDomain)
        {
            return new SecurityService(_connectionFactory, tssHost, tssPort, tssDomain);
        }

        public ISecurityService CreateSecurityService(string domainId, string tssHost, int tssPort, string tssDomain)
        {
            return new SecurityService(_connectionFactory, domainId, tssHost, tssPort, tssDomain);
        }
    }
}
