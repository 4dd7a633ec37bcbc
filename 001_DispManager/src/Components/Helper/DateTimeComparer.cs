/*
 * Compares two DateTime values on only their clock time or only their calendar date, returning 1,
 * -1 or 0 like a comparer.
 */
using System;

namespace DispManager.Components.Helper
{
    internal class DateTimeComparer
    {
        /// <summary>
        /// Checks hour, then minute, then second, ignoring date and milliseconds; e.g. 10:05:30
        /// against 10:07:00 gives -1 at the minute step.
        /// </summary>
        public int CompareTime(DateTime a, DateTime b)
        {
            if (a.Hour > b.Hour)
            {
                return 1;
            }

            if (a.Hour < b.Hour)
            {
                return -1;
            }

            if (a.Minute > b.Minute)
            {
                return 1;
            }

            if (a.Minute < b.Minute)
            {
                return -1;
            }

            if (a.Second > b.Second)
            {
                return 1;
            }

            if (a.Second < b.Second)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Checks year, then month, then day, ignoring the time, so two values on the same day at
        /// different times give 0.
        /// </summary>
        public int CompareDate(DateTime a, DateTime b)
        {
            if (a.Year > b.Year)
            {
                return 1;
            }

            if (a.Year < b.Year)
            {
                return -1;
            }

            if (a.Month > b.Month)
            {
                return 1;
            }

            if (a.Month < b.Month)
            {
                return -1;
            }

            if (a.Day > b.Day)
            {
                return 1;
            }

            if (a.Day < b.Day)
            {
                return -1;
            }

            return 0;
        }
    }
}
