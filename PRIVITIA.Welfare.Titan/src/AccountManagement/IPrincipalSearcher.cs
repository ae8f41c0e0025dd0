/*
 * Disposable search whose FindAll yields its results as principal interfaces.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    public interface IPrincipalSearcher : IDisposable
    {
        IEnumerable<IPrincipal> FindAll();
    }
}
