/*
 * Provides an IHttpServerUtility that does nothing, for listener contexts that have no ASP.NET
 * server object.
 */
using System.Web;

#pragma warning disable CS0612

namespace PRIVITIA.Welfare.Common.Web
{
    internal class NullHttpServerUtility : IHttpServerUtility
    {
        public void ClearError()
        {
        }

        public NullHttpServerUtility()
        {
        }
    }
}

#pragma warning restore CS0612
