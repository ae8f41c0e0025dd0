/*
 * Records one diagnostic check: where it came from, what it did, whether it passed, when it ran, a
 * hint and any messages. Source is fixed at construction, while every other value starts at a
 * default and is set later by whoever runs the check.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Represent a single run of diagnostics
    /// </summary>
    public class DiagnosticStep
    {
        #region Members

        /// <summary>
        /// Starts false, so a step counts as failed until it is explicitly marked as succeeded.
        /// </summary>
        bool m_succeeded = false;
        string m_source = string.Empty;
        string m_description = string.Empty;
        /// <summary>
        /// Taken in local time when the step is created, not when Succeeded is set; callers may
        /// overwrite it.
        /// </summary>
        DateTime m_timeStamp = DateTime.Now;
        string m_hint = string.Empty;
        /// <summary>
        /// The getter hands out this same list, so messages are added in place; the setter can
        /// replace it, including with null.
        /// </summary>
        List<string> m_messages = new List<string>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticStep"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        public DiagnosticStep(string source)
        {
            // Source has no setter, so this is the only place it is assigned; null is stored as
            // given.
            m_source = source;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <value>The source.</value>
        public string Source
        {
            get
            {
                return m_source;
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [succeeded].
        /// </summary>
        /// <value><c>true</c> if [succeeded]; otherwise, <c>false</c>.
        /// </value>
        public bool Succeeded
        {
            get
            {
                return m_succeeded;
            }
            set
            {
                m_succeeded = value;
            }
        }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>The time stamp.</value>
        public DateTime TimeStamp
        {
            get
            {
                return m_timeStamp;
            }
            set
            {
                m_timeStamp = value;
            }
        }

        /// <summary>
        /// Gets or sets the hint.
        /// </summary>
        /// <value>The hint.</value>
        public string Hint
        {
            get
            {
                return m_hint;
            }
            set
            {
                m_hint = value;
            }
        }

        /// <summary>
        /// Gets or sets the messages.
        /// </summary>
        /// <value>The messages.</value>
        public List<string> Messages
        {
            get
            {
                return m_messages;
            }
            set
            {
                m_messages = value;
            }
        }
        #endregion
    }
}
