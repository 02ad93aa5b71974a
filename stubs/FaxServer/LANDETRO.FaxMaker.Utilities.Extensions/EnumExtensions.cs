// Stand-in for the outside utilities library: the value of an enum member as the pages post it.
using System;
using System.Globalization;

namespace LANDETRO.FaxMaker.Utilities.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The number of the member, e.g. "3"; the portal's drop-down lists use it as the item value.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }
}
