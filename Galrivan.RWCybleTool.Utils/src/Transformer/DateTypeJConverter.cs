/*
 * Stores a time of day as 3 bytes in the order second, minute, hour. Decoding places it on day 1
 * of month 1 of year 1, and bytes out of range make the DateTime constructor throw; encoding drops
 * the date part.
 */
using System;

namespace Galrivan.RWCybleTool.Utils.Transformer
{
    public class DateTypeJConverter : IDataTransformer
    {
        public object TransformData(byte[] value)
        {
            return new DateTime(1, 1, 1, value[2], value[1], value[0]);
        }

        public byte[] TransformValue(object value)
        {
            var date = (DateTime)value;
            return new[] { (byte)(date.Second), (byte)(date.Minute), (byte)(date.Hour) };
        }

        public byte[] TransformValue(string value)
        {
            return TransformValue(DateTime.Parse(value));
        }

        public byte Length
        {
            get { return 3; }
        }
    }
}
