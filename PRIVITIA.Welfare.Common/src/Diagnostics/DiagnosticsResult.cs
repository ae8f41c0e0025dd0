/*
 * Holds the outcome of running diagnostics on an object: an overall operational flag, a status
 * text and the ordered steps that were run. A new result starts as not operational, with empty
 * text and an empty step list.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Represent the result of running diagnostics tests on an object.
    /// </summary>
    public class DiagnosticsResult
    {
        #region Members

        bool m_isOperational = false;
        string m_statusText = string.Empty;
        /// <summary>
        /// The getter returns this same list, so callers add steps to it directly; the setter can
        /// replace it, including with null.
        /// </summary>
        List<DiagnosticStep> m_steps = new List<DiagnosticStep>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the object is operational.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the object is operational; otherwise, <c>false</c>.
        /// </value>
        public bool IsOperational
        {
            get
            {
                return m_isOperational;
            }
            set
            {
                m_isOperational = value;
            }
        }
        /// <summary>
        /// Gets or sets the status text.
        /// </summary>
        /// <value>The status text.</value>
        public string StatusText
        {
            get
            {
                return m_statusText;
            }
            set
            {
                m_statusText = value;
            }
        }

        /// <summary>
        /// Gets or sets the steps.
        /// </summary>
        /// <value>The steps.</value>
        public List<DiagnosticStep> Steps
        {
            get
            {
                return m_steps;
            }
            set
            {
                m_steps = value;
            }
        }
        #endregion

    }
}
