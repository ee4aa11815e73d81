/*
 * Packs a date and time into 5 bytes. A 32-bit word holds second (bits 0-5), minute (6-11), hour
 * (12-16), day (17-21) and month (25-28), and it is followed by a byte with the year minus 2000.
 * Decoding reads the word with BitConverter in host byte order, while encoding builds the bytes by
 * shifting, lowest first.
 */
using System;
using Galrivan.RWCybleTool.Utils.Exceptions;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class DateType5Converter : IDataTransformer
    {
        public object TransformData(byte[] value)
        {
            var val = new byte[4];
            Array.Copy(value, val, 4);
            var dword = BitConverter.ToInt32(val, 0);

            var second = dword & 0x3F;
            var minute = (dword & 0xFC0) >> 6;
            var hour = (dword & 0x1F000) >> 12;
            var day = (dword & 0x3E0000) >> 17;
            var month = (dword & 0x1E000000) >> 25;
            var year = value[4] + 2000;

            // Only day and month are replaced by 1 when out of range; hour, minute, second and
            // year go to the DateTime constructor as decoded.
            day = day > 0 && day < 32 ? day : 1;
            month = month > 0 && month < 13 ? month : 1;
            return new DateTime(year, month, day, hour, minute, second);

        }

        public byte[] TransformValue(object value)
        {
            var date = (DateTime)value;

            // Minute straddles two bytes: for minute 37 (100101), its low bits 01 go to bits 6-7
            // of byte 0 and its high bits 1001 to bits 0-3 of byte 1. Hour bit 4 likewise goes to
            // bit 0 of byte 2.
            var result = new[] {
                (byte)(date.Second + (date.Minute << 6)),
                (byte)((date.Minute >> 2) + (date.Hour << 4)),
                (byte)((date.Hour >> 4) + (date.Day << 1)),
                (byte)(date.Month << 1),
                (byte)(date.Year - 2000)
            };

            // A year byte above 99 is refused with UtilException.
            if (result[4] > 99)
                throw new UtilException("Specified year was superior to 2099", UtilException.ErrorCode.BadFormatedParameter);

            return result;
        }

        public byte[] TransformValue(string value)
        {
            // "now" in any letter case selects Utils.Now(); any other text goes to DateTime.Parse.
            return TransformValue(value.ToLower().Equals("now") ? Utils.Now() : DateTime.Parse(value));
        }

        public byte Length
        {
            get { return 5; }
        }
    }
}
