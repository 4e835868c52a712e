/*
 * Converts a DateTime to whole Unix seconds in UTC; ToUniversalTime treats a value of Unspecified
 * kind as local time.
 */
using System;

namespace WindowsWidgets.Standard.Common.Utilities.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Whole seconds since 1970-01-01 UTC.
        /// </summary>
        public static int ToEpochTime(this DateTime dateTime)
        {
            return (int)new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeSeconds();
        }
    }
}
