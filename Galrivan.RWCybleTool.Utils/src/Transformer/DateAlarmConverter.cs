using System;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    /// <summary>
    /// Two bytes: bits 0-4 of byte 0 are the day, bits 5-7 of byte 0 plus bit 0 of byte 1 the
    /// month, bits 1-7 of byte 1 the year from 2000.
    /// </summary>
    public class DateAlarmConverter : IDataTransformer
    {
        public virtual object TransformData(byte[] frame)
        {
            // Day 0-31
            int day = frame[0] & 0x1F;
            int month = ((frame[0] & 0xE0) >> 5);
            month += (frame[1] & 1) << 3;

            // Out-of-range day or month falls back to 1 so DateTime never throws; a day past
            // the end of the month is replaced once the year is known.
            if ((day > 31) || (day == 0))
                day = 1;

            if ((month > 12) || (month == 0))
                month = 1;

            // 2000-2099
            int year = (frame[1] & 0xFE) >> 1;

            if (year > 99)
                year = 99;

            year += 2000;

            if (day > DateTime.DaysInMonth(year, month))
                day = 1;

            var res = new DateTime(year, month, day);

            return res;
        }

        public virtual byte[] TransformValue(object value)
        {
            // This format is read-only; any write throws.
            throw new OverflowException();
        }

        public byte[] TransformValue(string value)
        {
            return TransformValue(DateTime.Parse(value));
        }

        public byte Length
        {
            get { return 2; }
        }
    }
}
