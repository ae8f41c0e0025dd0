/*
 * A list of BlockedUserAgent entries that adds no members.
 */
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Web.RequestFilters
{
    public class BlockedUserAgentList : System.Collections.Generic.List<BlockedUserAgent>
    {

    }
}
