/*
 * Where a key may hold values, as flags: in the system domain, in each domain, or both.
 */
using System;

namespace Velletec.MetaService.Client.Abstractions
{
    [Flags]
    public enum ValueRealm
    {
        System = 1,
        Domain = 2
    }
}
