/*
 * Public contracts to look up servers in the name service by type, with an optional filter, and to
 * send messages to the event service.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.TSS.Entities;

namespace PRIVITIA.Welfare.Common.TSS
{
    public interface INameService
    {
        IEnumerable<TnsServerInfo> Lookup(string type);
        IEnumerable<TnsServerInfo> Lookup(string type, string filter);
    }

    public interface IEventService
    {
        void SendEvent(EventServiceMessage eventServiceMessage);
    }
}
