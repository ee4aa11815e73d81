using System;
using System.Globalization;

namespace Galrivan.Mcn.Utils.Extension
{
    /// <summary>
    /// Date helpers.
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// Week of the year, weeks starting on Monday, the first week being the one with 4 days
        /// in the year.
        /// </summary>
        public static int GetWeekNumber(this DateTime date)
        {
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }
    }
}
