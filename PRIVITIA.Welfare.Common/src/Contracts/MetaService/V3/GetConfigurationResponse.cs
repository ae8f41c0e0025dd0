/*
 * Adds nothing to the V1 response but takes its own contract namespace from the V3 CLR namespace.
 */
using System;
using System.Runtime.Serialization;
using V1 = PRIVITIA.Welfare.Common.Contracts.MetaService.V1;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable, DataContract]
    public class GetConfigurationResponse : V1.GetConfigurationResponse
    {
    }
}
