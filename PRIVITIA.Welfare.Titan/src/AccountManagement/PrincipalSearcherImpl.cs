/*
 * Adapts the AccountManagement PrincipalSearcher to IPrincipalSearcher. The query filter principal
 * fixes what is searched, FindAll wraps each match in PrincipalImpl, and Dispose releases the
 * wrapped searcher.
 */
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;

namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    /// <summary>Finds the principals like the query filter (e.g. every user of the filter's context).</summary>
    public class PrincipalSearcherImpl : IPrincipalSearcher
    {
        private readonly PrincipalSearcher _principalSearcher;

        public PrincipalSearcherImpl(Principal queryFilter)
        {
            _principalSearcher = new PrincipalSearcher(queryFilter);
        }

        public IEnumerable<IPrincipal> FindAll()
        {
            // Select is deferred, so each PrincipalImpl is created only as the caller enumerates
            // the result.
            return _principalSearcher.FindAll().Select(principal => (IPrincipal)new PrincipalImpl(principal));
        }

        public void Dispose()
        {
            _principalSearcher.Dispose();
        }
    }
}
