/*
 * Extension methods that format DateTime values with fixed ISO-style patterns or with the current
 * culture's general pattern. Nullable overloads substitute a default text when no date is present.
 */
using System;
using System.Globalization;

namespace Galrivan.RWCybleTool.Utils.Helpers
{
    public static class DateFormatHelper
    {
        public const string NotRecorded = "Not Recorded";
        public const string NoValue = "No Value";

        public const string DefaultDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        public const string IsoDayDateFormat = "yyyy-MM-dd";
        public const string IsoMonthDateFormat = "yyyy-MM";

        public static string ToDefaultDateTimeString(this DateTime date)
        {
            // No format provider is passed, so the current culture still supplies the calendar and
            // the separator used for ':'.
            return date.ToString(DefaultDateTimeFormat);
        }

        public static string ToIsoDayDateString(this DateTime date)
        {
            return date.ToString(IsoDayDateFormat);
        }

        public static string ToIsoMonthDateString(this DateTime date)
        {
            return date.ToString(IsoMonthDateFormat);
        }

        public static string ToGeneralLongDateTimeString(this DateTime date)
        {
            // "G" is the culture's short date pattern followed by its long time pattern.
            return date.ToString("G", CultureInfo.CurrentCulture);
        }

        public static string ToGeneralLongDateTimeString(this DateTime? date, string defaultValue = "-")
        {
            // A null date yields defaultValue, which is "-" unless the caller passes another.
            if (!date.HasValue)
            {
                return defaultValue;
            }

            return ToGeneralLongDateTimeString(date.Value);
        }

        public static string ToPersonnalizedDateString(this DateTime? date, string format, string defaultValue = "-")
        {
            if (!date.HasValue)
            {
                return defaultValue;
            }

            return date.Value.ToString(format, CultureInfo.CurrentCulture);
        }
    }
}
