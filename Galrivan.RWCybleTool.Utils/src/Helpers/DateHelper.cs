/*
 * Decides whether a nullable date counts as a set yearly billing date.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Helpers
{
    class DateHelper
    {
        public static bool IsValidYearlyBillingDate(DateTime? date)
        {
            if (!date.HasValue)
            {
                return false;
            }

            // Only year and month are compared, so any day in January 2000, such as 2000-01-15,
            // returns false, as does null.
            DateTime newDate = new DateTime(year: 2000, month: 1, day: 1);
            return !DateFormatHelper.ToIsoMonthDateString(date.Value).Equals(DateFormatHelper.ToIsoMonthDateString(newDate));
        }
    }
}
