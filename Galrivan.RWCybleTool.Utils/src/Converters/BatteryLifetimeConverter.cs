/*
 * Turns a raw battery lifetime number into display text. The static factory builds a fresh
 * converter on each call. Description parses the value into a BatteryLifeTimeStruct, and the
 * struct's ToString picks empty, week, or year-and-month wording from resource format strings.
 * Values under 365 are shown in weeks, and larger ones in whole years plus months of 30.
 */
namespace Galrivan.RWCybleTool.Utils.Converters
{
    using System;
    using Galrivan.RWCybleTool.Utils.Cyble;
    using Galrivan.RWCybleTool.Utils.Frames;
    using Galrivan.RWCybleTool.Utils.Resources;
    using System.Globalization;

    /// <summary>
    /// Battery Lifetime Converter (Counter)
    /// </summary>
    public static class BatteryLifetimeConverter
    {
        /// <summary>
        /// Variable for BatteryLifetime conversion
        /// </summary>
        private static BatteryLifetimeConverterImp batteryLifetimeConverter;

        /// <summary>
        /// Converter for BatteryLifetime
        /// </summary>
        /// <param name="module">Module Type</param>
        /// <returns>IConverter interface</returns>
        public static IConverter Converter(EnumModuleCom module)
        {
            // The module argument is not used. Every call replaces the static field with a new
            // instance, so callers never share one.
            batteryLifetimeConverter = new BatteryLifetimeConverterImp();
            return batteryLifetimeConverter;
        }
    }

    /// <summary>
    /// Battery Lifetime Converter (Counter)
    /// </summary>
    public class BatteryLifetimeConverterImp : IConverter
    {
        /// <summary>
        /// Convert.ToInt32 gives 0 for null, which takes the empty branch, and a non-numeric string
        /// throws. LifeTime keeps the raw number so ToString can choose the same branch again.
        /// </summary>
        internal BatteryLifeTimeStruct ConvertToStruct(object value)
        {
            BatteryLifeTimeStruct result = new BatteryLifeTimeStruct();
            int life = Convert.ToInt32(value);
            result.LifeTime = life;

            if (life <= 0)
            {
                return result;
            }

            if (life < 365)
            {
                // Rounds up to whole weeks: 1 to 7 give 1, 8 gives 2, and 364 gives 52.
                int weeks = ((life - 1) / 7) + 1;
                result.Weeks = weeks;
                return result;
            }

            // Example: 400 gives 1 year and 35 / 30 = 1 month, and 730 gives 2 years and 0 months.
            int years = life / 365;
            int months = (life % 365) / 30;

            // A remainder of 360 to 364 divides to 12 months, so it is carried into the years: 725
            // becomes 2 years and 0 months rather than 1 year and 12 months.
            if (months == 12)
            {
                years++;
                months = 0;
            }

            result.Months = months;
            result.Years = years;

            return result;
        }

        /// <summary>
        /// Convert Battery LifeTime
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Converted value</returns>
        public string Description(object value)
        {
            return ConvertToStruct(value).ToString();
        }

        public class BatteryLifeTimeStruct
        {
            public int LifeTime { get; set; }

            public int Months { get; set; }

            /// <summary>
            /// Gets or sets weeks value
            /// </summary>
            public int Weeks { get; set; }

            /// <summary>
            /// Gets or sets years value 
            /// </summary>
            public int Years { get; set; }

            public override string ToString()
            {
                // These thresholds must match ConvertToStruct, because only the fields that its
                // matching branch filled hold meaningful values.
                if (LifeTime <= 0)
                {
                    return ResxStrings.BatteryLifeTimeEmpty;
                }

                if (LifeTime < 365)
                {
                    return WeeksToString();
                }

                return MonthYearToString();
            }

            private string WeeksToString()
            {
                // Only more than one week uses the plural format, so 1 week uses the singular one.
                return Weeks > 1 ? string.Format(CultureInfo.CurrentCulture, ResxStrings.BatteryLifeTimeWeeks, Weeks) : string.Format(CultureInfo.CurrentCulture, ResxStrings.BatteryLifeTimeWeek, Weeks);
            }

            private string MonthToString()
            {
                // Zero months adds nothing, so 730 renders with the year text alone.
                if (Months <= 0)
                {
                    return string.Empty;
                }

                return Months <= 1 ? string.Format(CultureInfo.CurrentCulture, ResxStrings.BatteryLifeTimeMonth, Months) : string.Format(CultureInfo.CurrentCulture, ResxStrings.BatteryLifeTimeMonths, Months);
            }

            private string MonthYearToString()
            {
                // Year text and month text are joined directly, so any separator must come from
                // the resource strings.
                string result = Years <= 1 ? string.Format(CultureInfo.CurrentCulture, ResxStrings.BatteryLifeTimeYear, Years) : string.Format(CultureInfo.CurrentCulture, ResxStrings.BatteryLifeTimeYears, Years);

                return result + MonthToString();
            }
        }
    }
}
