/*
 * Group principal: the shared principal members plus a disposable Members collection.
 */
using System;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public interface IGroupPrincipal: IPrincipal, IDisposable
    {
        IPrincipalCollection Members { get; }
    }
}
