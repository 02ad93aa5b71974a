// Stand-in for the outside utilities library: conversions between UTC, the server's time and
// the user's time. The stand-in fax server runs on the same machine as the portal, so the
// server's time and the user's time are both this machine's local time.
using System;

namespace LANDETRO.FaxMaker.Utilities
{
    public static class DateTimeExtensions
    {
        public static DateTime ToUtc(this DateTime value)
        {
            return value.ToUniversalTime();
        }

        public static DateTime ToClientTime(this DateTime value)
        {
            return value.ToLocalTime();
        }

        /// <summary>
        /// The user's time is the server's time here, so the value stays as it is.
        /// </summary>
        public static DateTime ToServerTime(this DateTime value)
        {
            return value;
        }

        public static string ToShortDateTimeString(this DateTime value)
        {
            return value.ToShortDateString() + " " + value.ToShortTimeString();
        }
    }
}
