/*
 * Keeps the page text and rewrites it in place on each Set call, swapping every <%name%> marker
 * for a value, then hands the finished text back through ToString.
 */
using System;

namespace Welfare.Common.Web
{
    /// <summary>
    /// HTML page built from a template with named placeholders
    /// </summary>
    internal class HtmlPage
    {
        protected string m_html;

        public HtmlPage(string html)
        {
            m_html = html;
        }

        /// <summary>
        /// Sets the value in the HTML templates
        /// </summary>
        /// <param name="name">Name of the value</param>
        /// <param name="value">Value</param>
        public void Set(string name, string value)
        {
            // Every occurrence is replaced, so a marker used twice gets the same value; a null
            // page text throws here before ToString can check it.
            m_html = m_html.Replace("<%" + name + "%>", value);
        }

        /// <summary>
        /// Returns the HTML
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(m_html))
            {
                throw new System.Web.HttpException("Empty HTML page is used!");
            }

            return m_html;
        }
    }
}
