using System;

namespace LorroTix.Extensions
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// Takes a date that is not UTC as the device's local time and gives the same moment in
        /// UTC, moved by the device's UTC offset on that date.
        /// </summary>
        public static DateTime ToUniversalTimeWithOffset(this DateTime date)
        {
            return DateTime.SpecifyKind(date - TimeZoneInfo.Local.GetUtcOffset(date), DateTimeKind.Utc);
        }
    }
}
