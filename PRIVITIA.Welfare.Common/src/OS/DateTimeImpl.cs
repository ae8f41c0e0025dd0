/*
 * Supplies the current time through IDateTime so code reads the clock via an interface that tests
 * can replace. Every property reads the system clock again on each access.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System;

    /// <summary>
    /// Implementation of <see cref="IDateTime"/> that calls the <see cref="DateTime"/> class.
    /// </summary>
    public class DateTimeImpl : IDateTime
    {
        #region IDateTime Members 
        /// <summary>
        /// See <see cref="DateTime.Now"/>
        /// </summary>
        public DateTime Now
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// See <see cref="DateTime.UtcNow"/>
        /// </summary>
        public DateTime UtcNow
        {
            get { return DateTime.UtcNow; }
        }

        /// <summary>
        /// See <see cref="DateTime.Today"/>
        /// </summary>
        public DateTime Today
        {
            // Today is the local date with the time of day set to midnight.
            get { return DateTime.Today; }
        }

        #endregion 
    }
}
