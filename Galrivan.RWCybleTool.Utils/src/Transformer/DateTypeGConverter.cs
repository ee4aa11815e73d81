/*
 * Packs a date into 2 bytes. Byte 0 holds the day in bits 0-4 and year bits 0-2 in bits 5-7; byte
 * 1 holds the month in bits 0-3 and year bits 3-6 in bits 4-7. The 7-bit year is capped at 99,
 * then read as 2000-2080 below 81 and as 1981-1999 otherwise.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class DateTypeGConverter : IDataTransformer
    {
        public virtual object TransformData(byte[] frame)
        {
            var tw = (frame[0] & 0x1F);
            var mc = (frame[1] & 0xF);

            if ((tw > 31) || (tw == 0))
                tw = 1;

            // An invalid day falls back to 1 but an invalid month falls back to 12. A day past the
            // end of the decoded month reaches the DateTime constructor unchanged and throws
            // ArgumentOutOfRangeException.
            if ((mc > 12) || (mc == 0))
                mc = 12;
            var b = (frame[0] >> 5);
            // (frame[1] >> 1) & 120 moves bits 4-7 of byte 1 into year bits 3-6.
            var year = (byte)((frame[1] >> 1) & 120) | b;
            if (year > 99)
                year = 99;
            year += (year < 81) ? 2000 : 1900;

            return new DateTime(year, mc, tw);
        }

        public virtual byte[] TransformValue(object value)
        {
            var date = (DateTime)value;
            var year = date.Year - (date.Year > 1999 ? 2000 : 1900);
            // For the two-digit year 23 (2*8 + 7), tw = day + 7*32 and mc = month + 2*16, which
            // decode back to 16 | 7 = 23.
            var tw = date.Day + ((year - ((year / 8) * 8)) * 32);
            var mc = date.Month + ((year / 8) * 16);
            return new[] { (byte)tw, (byte)mc };
        }

        public byte[] TransformValue(string value)
        {
            return TransformValue(value.ToUpper() == "NOW" ? Utils.Now() : DateTime.Parse(value));
        }

        public virtual byte Length
        {
            get { return 2; }
        }
    }
}
