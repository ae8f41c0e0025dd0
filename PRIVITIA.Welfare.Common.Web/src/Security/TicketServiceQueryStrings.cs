using System;
using System.Text;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    /// <summary>
    /// Defines a specialized query string which acts by default on Base64-encoded 'param'.
    /// When serialized, 'param' contains a Base64-encoded string of other query
    /// parameters.
    /// </summary>
    public class TicketServiceQueryStrings : QueryStrings    
    {
        public TicketServiceQueryStrings(string querystring)
        {
            QueryStrings qs = new QueryStrings(querystring);
            if (qs.ContainsKey("param"))
            {
                // query string does contain a Base64-encoded sub querystring, so drop 'param' and use sub query string instead
                byte[] bytes = Convert.FromBase64String(qs["param"]);
                Init(Encoding.ASCII.GetString(bytes));
            }
            else
            {
                Init(querystring);
            }
        }

        /// <summary>
        /// Serialize this instance with Base64-encoded sub querystring parameters as 'param'
        /// </summary>       
        public string getBase64QueryString()
        {
            string decodedQueryString = this.Encode();
            QueryStrings result = new QueryStrings();
            result["param"] = Convert.ToBase64String(Encoding.ASCII.GetBytes(decodedQueryString));
            return result.ToString();
        }

    }
}
