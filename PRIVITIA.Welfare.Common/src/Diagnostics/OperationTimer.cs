/*
 * Measures elapsed wall-clock time for a named operation inside a using block: construction
 * records DateTime.Now, and Dispose stores the difference. Duration and DurationMS stay zero until
 * Dispose runs, and each later Dispose measures again from the same start.
 */
using System;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
	public class OperationTimer : IDisposable
	{
        private DateTime m_start;
        private TimeSpan m_duration;

        /// <summary>
        /// A friendly name for the process that will be measured
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The duration that was calculated by this instance
        /// </summary>
        public TimeSpan Duration
	    {
	        get { return m_duration; }
	    }

        /// <summary>
        /// Duration in total milliseconds
        /// </summary>
	    public Int32 DurationMS
	    {
            // The cast truncates the fractional milliseconds, so for example 12.9 ms gives 12.
            get { return (Int32)m_duration.TotalMilliseconds;}
	    }

        /// <summary>
        /// Will calculate duration between constructor and Dispose() method call
        /// </summary>
	    public OperationTimer() : this(string.Empty)
        {
        }

        /// <summary>
        /// Will calculate duration between constructor and Dispose() method call
        /// </summary>
	    public OperationTimer(string name)
	    {
	        Name = name;
	        m_start = DateTime.Now;
	    }

	    public void Dispose()
	    {
	        // Duration is measured from the moment of construction, not from when Name was set.
	        m_duration = DateTime.Now - m_start;
	    }
	}
}
