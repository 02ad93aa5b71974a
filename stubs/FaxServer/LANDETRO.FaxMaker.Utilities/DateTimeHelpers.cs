// Stand-in for the outside utilities library: date helpers for the values the portal's pages post.
using System;
using System.Globalization;

namespace LANDETRO.FaxMaker.Utilities
{
    public static class DateTimeHelpers
    {
        /// <summary>
        /// Parses a date typed in a page, in the current culture or else the invariant one; null
        /// when it is no date.
        /// </summary>
        public static DateTime? JvDateParser(string value)
        {
            DateTime date;
            if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return null;
        }

        /// <summary>
        /// The last second of the given day.
        /// </summary>
        public static DateTime GetEndDate(DateTime date)
        {
            return date.Date.AddDays(1).AddSeconds(-1);
        }

        public static DateTime TruncateToMinute(DateTime date)
        {
            return new DateTime(date.Ticks - date.Ticks % TimeSpan.TicksPerMinute, date.Kind);
        }
    }
}
