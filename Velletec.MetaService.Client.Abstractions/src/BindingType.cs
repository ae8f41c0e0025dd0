/*
 * Who a key is bound to, as flags, matching the meta service's binding types.
 */
using System;

namespace Velletec.MetaService.Client.Abstractions
{
    [Flags]
    public enum BindingType
    {
        Unknown = 1,
        Internal = 2,
        Trusted = 4,
        Domain = 8,
        Public = 16
    }
}
