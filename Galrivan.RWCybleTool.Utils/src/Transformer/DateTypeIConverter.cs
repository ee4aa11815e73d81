/*
 * Reads and writes a 6-byte timestamp: the time with flag bits in bytes 0-2, a type G date in
 * bytes 3-4, and a week-number byte in byte 5. Decoding rebuilds the date through the base class
 * and adds the time parts; encoding accepts either a DateTime or text.
 */
using System;
using System.Collections.Generic;
using Galrivan.Mcn.Utils.Extension;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class DateTypeIConverter : DateTypeGConverter
    {
        public override object TransformData(byte[] value)
        {
            var date = (DateTime)base.TransformData(new[] { value[3], value[4] });
            var seconds = value[0] & 0x3F;
            var min = value[1] & 0x3F;
            var hours = value[2] & 0x1F;

            // The time parts are added rather than passed to a constructor, so a masked value such
            // as minute 63 rolls into the next hour instead of throwing.
            date = date.AddHours(hours).AddMinutes(min).AddSeconds(seconds);
            var sign = (((value[0] & 0x40) != 0));
            var daylightsaving = (((value[1] & 0x40) != 0));
            // Bits 6-7 of byte 5 give 0 to 3 hours. They apply only when bit 6 of byte 0 is set,
            // and are subtracted when bit 6 of byte 1 is clear and added when it is set.
            var minutesUtc = value[5] >> 6;

            if (sign)
            {
                if (daylightsaving == false)
                {
                    minutesUtc = -minutesUtc;
                }
                return date.AddHours(minutesUtc);
            }
            return date;
        }

        public override byte[] TransformValue(object value)
        {
            var date = value as string != null
                ? ((string)value).ToUpper() == "NOW"
                    ? Utils.Now()
                    : DateTime.Parse((string)value)
                : (DateTime)value;
            // Byte 0 carries a leap-year flag (0x80), a daylight-saving flag (0x40, as
            // DateTime.IsDaylightSavingTime reports it) and the second. Byte 1 always has bit 6
            // set. Byte 2 holds DayOfWeek (Sunday = 0) in bits 5-7 and the hour in bits 0-4.
            var result = new List<byte>(6)
                             {
                                 (byte)((DateTime.IsLeapYear(date.Year) ? 0x80 : 0x0) |
                                        (date.IsDaylightSavingTime() ? 0x40 : 0x0) |
                                        date.Second),
                                 (byte)(0x40 | date.Minute),
                                 (byte)(
                                     (byte)(date.DayOfWeek) << 5 |
                                     date.Hour)
                             };
            result.AddRange(base.TransformValue(date));
            // Bit 6 is set on the week number, so for week numbers below 64 the top two bits read
            // back as 1.
            result.Add((byte)(0x40 | date.GetWeekNumber()));
            return result.ToArray();
        }

        public override byte Length
        {
            get { return 6; }
        }
    }
}
