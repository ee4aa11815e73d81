/*
 * Wraps DateTime.Now behind IDateTimeProvider, which the recalibration fabric hands out.
 */
using System;

namespace Galrivan.RWCybleTool.Desktop.Model.Ultrasonic.Recalibration.Common
{
    /// <summary>
    /// The current date and time.
    /// </summary>
    internal interface IDateTimeProvider
    {
        DateTime GetCurrentLocalDateTime();
    }

    internal class DateTimeProvider : IDateTimeProvider
    {
        public DateTime GetCurrentLocalDateTime()
        {
            // Local time, not UTC: it follows the machine's time zone.
            return DateTime.Now;
        }
    }
}
