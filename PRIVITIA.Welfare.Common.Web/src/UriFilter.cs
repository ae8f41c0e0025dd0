/*
 * Holds a list of allowed URIs and answers whether a given URI matches any of them, comparing in
 * lower case. Entries containing * match by prefix; all others must be exactly equal.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Web
{
    public class UriFilter
    {
        private List<string> validList;

        public UriFilter()
        {
            validList = new List<string>();
        }

        /// <summary>
        /// A filter that lets through the one given uri (a trailing * matches any rest)
        /// </summary>
        public UriFilter(string uri)
            : this()
        {
            addValidUri(uri);
        }

        public void addValidUri(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                throw new Exception("String is null or empty!");
            }

            validList.Add(uri.ToLower());
        }

        public bool isValid(string i_uri)
        {
            if(string.IsNullOrEmpty(i_uri))
            {
                throw new Exception("String is null or empty!");
            }

            string uri = i_uri.ToLower();

            foreach(string s in validList)
            {
                if(s.IndexOf('*') == -1)
                {
                    if(s == uri)
                    {
                        return true;
                    }
                }
                else
                {
                    if(uri.IndexOf(s.Substring(0, s.IndexOf('*'))) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
