using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;

namespace PRIVITIA.Welfare.Common.Web
{
    public static class Helper
    {
        public static void CopyHeaders(NameValueCollection from, NameValueCollection to)
        {
            foreach (string key in from.Keys)
            {
                if (WebHeaderCollection.IsRestricted(key) == false && key != "Keep-Alive")
                    to.Add(key, from.Get(key));
            }
        }
        /// <summary>
        /// Stacks the specified value onto the top of a header, if required.
        /// The previous value is not destroyed.
        /// The anothe header line is created with the original value, if a original value existed.
        /// To pop up the header back to the original state just call PopHeader.
        /// </summary>
        /// <param name="headers"></param>
        /// <param name="header"></param>
        /// <param name="value"></param>
        public static void PushHeader(this NameValueCollection headers, string header, string value)
        {
            if (!string.IsNullOrEmpty(headers[header]))
            {
                headers.Add("stacked_" + header, headers[header]);
            }
            headers[header] = value;
        }


        /// <summary>
        /// This is an extension method for NameValueCollection.
        /// It returns the popped value entirely. 
        /// If a stacked element was there previousely it was added as a new line.
        /// </summary>
        /// <param name="headers"></param>
        /// <param name="header"></param>
        public static string PopHeader(this NameValueCollection headers, string header)
        {
            string retval = headers[header];
            string[] stacked = headers.GetValues("stacked_" + header);
            if (stacked != null && stacked.Length > 0)
            {
                headers[header] = stacked[stacked.Length - 1];
                headers.Remove("stacked_" + header);
                foreach (string previous in stacked.Take(stacked.Length - 1))
                    headers.Add("stacked_" + header, previous);
            }
            return retval;
        }
    }
}
