/*
 * A message client that uses the non-public gateway endpoint (publicEndpoint false) with the
 * default Welfare subsystem.
 */
using PRIVITIA.Welfare.Common.Messaging.ServiceAgents;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.Messaging
{
    public class InternalMessageClient : MessageClientBase
    {
        public InternalMessageClient(ExecutionContext context, string source) : base(context, source, false) { }
    }
}
