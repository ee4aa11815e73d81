/*
 * Converts between date values and CSV text, and steps dates by months or hours. ToString formats
 * DateTime values or parsable strings with CsvConstants.Culture, temporarily swapping the thread
 * culture. The month and hour helpers return null at the very start of year 1 instead of stepping
 * back.
 */
using System;
using System.Threading;
using Galrivan.RWCybleTool.Utils.Resources;

namespace Galrivan.RWCybleTool.Utils.Export.CsvProductData.Converters
{
    public static class CsvDateTime
    {
        /// <summary>
        /// A DateTime is returned as is and a string is parsed with the thread's current culture.
        /// Unparsable strings and any other type give null.
        /// </summary>
        public static DateTime? ToDate(object from) 
        {
            if(from == null)
            {
                return null;
            }

            if (from is DateTime)
            {
                var date = (DateTime)from;

                return date;
            }

            var stringDate = from as String;
            if (stringDate != null)
            {
                try
                {
                    return DateTime.Parse(stringDate);
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        public static string ToString(object from, bool shortDate = false)
        {
            if(from == null)
            {
                // A null input gives the literal "No value", while a formatting failure in
                // DateToString gives ResxStrings.NoValue.
                return "No value";
            }

            var result = String.Empty;
            // A boxed DateTime matches DateTime?, so plain DateTime values take this branch too;
            // values that are neither date nor string give an empty string.
            if(from is DateTime?)
            {
                var nullableDate = (DateTime?)from;

                result = DateToString(nullableDate.Value, shortDate);
            }
            else
            {
                var date = from as string;
                if(date != null)
                {
                    result = StringDateToCsv(date, shortDate);
                }
            }

            return result;
        }

        public static DateTime? PreviousMonth(DateTime? value)
        {
            // January of year 1 returns null, since AddMonths(-1) would go below DateTime.MinValue
            // and throw.
            if (value == null || (value.Value.Year == 1 && value.Value.Month == 1))
            {
                return null;
            }

            return value.Value.AddMonths(-1);
        }

        public static DateTime? Month(DateTime? value, int offset)
        {
            if (value == null || (value.Value.Year == 1 && value.Value.Month == 1 && offset < 0))
            {
                return null;
            }

            DateTime newValue = value.Value.AddMonths(offset);
            int numberDaysInNewMonth = DateTime.DaysInMonth(newValue.Year, newValue.Month);
            // A result on the 30th of a 31-day month moves to the 31st: April 30 plus one month
            // gives May 30, then May 31. AddMonths already clamps to a shorter month's last day,
            // so January 31 plus one month stays on February 28 or 29.
            if (newValue.Day == 30 && newValue.Day != numberDaysInNewMonth)
            {
                newValue = newValue.AddDays(1);
            }

            return newValue;
        }

        public static DateTime? PreviousHour(DateTime? value)
        {
            if(value == null)
            {
                return null;
            }

            var datetime = value.Value;
            // On January 1 of year 1, hours 0 and 1 both return null; hour 0 cannot step back, and
            // hour 1 is refused as well.
            if(datetime.Year == 1 && datetime.Month == 1 && datetime.Day == 1)
            {
                if (datetime.Hour == 1 || datetime.Hour == 0)
                {
                    return null;
                }
            }

            return datetime.AddHours(-1);
        }

        private static string StringDateToCsv(string text, bool shortDate)
        {
            try
            {
                return DateToString(DateTime.Parse(text), shortDate);
            }
            catch (Exception)
            {
                // Unparsable text is written back unchanged, so the export does not fail.
                return text;
            }
        }

        private static string DateToString(DateTime date, bool shortDate)
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // ToShortDateString uses the thread culture, so it is switched to
                // CsvConstants.Culture here, and finally restores it even when formatting throws.
                Thread.CurrentThread.CurrentCulture = CsvConstants.Culture;
                return shortDate ? date.ToShortDateString() : date.ToString(CsvConstants.Culture);
            }
            catch (Exception)
            {
                return ResxStrings.NoValue;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }
    }
}
