/*
 * Extends the 2-byte type G date with a leading minute byte and hour byte, making a 4-byte field.
 * Decoding takes the date from bytes 2-3 through the base class and adds the clamped hours and
 * minutes; encoding writes minute, hour, then the base bytes.
 */
using System;
using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.Helpers;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class DateTypeFConverter : DateTypeGConverter
    {
        public override object TransformData(byte[] frame)
        {
            var date = new byte[2];
            Array.Copy(frame, 2, date, 0, 2);
            var utcDate = (DateTime)base.TransformData(date);
            // Minute is capped at 59 and hour at 23 rather than rejected.
            var minute = frame[0] > 59 ? 59 : frame[0];
            var hours = frame[1] > 23 ? 23 : frame[1];
            return utcDate.AddHours(hours).AddMinutes(minute);
        }

        /// <summary>
        /// The inherited string overload calls this override through virtual dispatch, so text
        /// input also yields the 4-byte form.
        /// </summary>
        public override byte[] TransformValue(object data)
        {
            var date = (DateTime)data;
            var hour = new List<byte>() { (byte)date.Minute, (byte)date.Hour };
            hour.AddRange(base.TransformValue(date));
            return hour.ToArray();
        }

        public override byte Length
        {
            get { return 4; }
        }
    }
}
